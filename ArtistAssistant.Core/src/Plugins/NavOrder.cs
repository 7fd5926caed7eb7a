namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// Orders navigation entries by the user's saved order: saved ids come first in the order saved,
/// everything else follows in its own order, and nothing goes missing.
/// </summary>
public static class NavOrder
{
    /// <param name="items">The entries in their default order.</param>
    public static List<T> Sort<T>(
        IEnumerable<T> items, Func<T, string> id, IReadOnlyList<string> saved)
        => [.. items
            .Select((item, index) => (item, index, spot: Spot(saved, id(item))))
            .OrderBy(x => x.spot).ThenBy(x => x.index).Select(x => x.item)];

    /// <summary>
    /// Ids not saved sort after every saved one; ThenBy on the original index keeps their default
    /// order.
    /// </summary>
    static int Spot(IReadOnlyList<string> saved, string id)
    {
        for (int i = 0; i < saved.Count; i++)
            if (string.Equals(saved[i], id, StringComparison.OrdinalIgnoreCase)) return i;
        return int.MaxValue;
    }

    /// <param name="shown">What the list holds now, in that order.</param>
    /// <returns>
    /// The order to save: the full list afterwards, so earlier picks stay picked. Returns the
    /// saved order unchanged when there is nothing to swap with.
    /// </returns>
    public static List<string> Move(
        IReadOnlyList<string> saved, IReadOnlyList<string> shown, string id, int delta)
    {
        // Swaps with the neighbour delta places away; a delta of -1 moves up one, +1 down one.
        var list = shown.ToList();
        int from = list.FindIndex(x => string.Equals(x, id, StringComparison.OrdinalIgnoreCase));
        int to = from + delta;
        // An unknown id or a move past either end changes nothing.
        if (from < 0 || to < 0 || to >= list.Count) return [.. saved];
        (list[from], list[to]) = (list[to], list[from]);
        // Anything saved earlier but not present now (a source that is gone) keeps its place, so a
        // plugin that comes back is where the user left it rather than at the bottom.
        return [.. list, .. saved.Where(x => !list.Contains(x, StringComparer.OrdinalIgnoreCase))];
    }
}
