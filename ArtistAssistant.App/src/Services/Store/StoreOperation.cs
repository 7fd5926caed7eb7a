namespace ArtistAssistant.App.Services.Store;

/// <summary>
/// A running store operation (install/update) with its current step, progress and cancellation.
/// </summary>
public sealed class StoreOperation
{
	public StoreOperation(string id) => Id = id;

	public string Id { get; }
	public StoreStep Step { get; internal set; }
	public double Fraction { get; internal set; }
	/// <summary>
	/// Created with the operation and never replaced, so every holder of this operation observes
	/// the same cancellation.
	/// </summary>
	internal CancellationTokenSource Cancel { get; } = new();
}
