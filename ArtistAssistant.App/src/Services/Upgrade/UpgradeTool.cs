using ArtistAssistant.Core.Store;

namespace ArtistAssistant.App.Services.Upgrade;

/// <summary>
/// One companion tool a user may bring forward, as the migration screen offers it.
/// </summary>
/// <param name="Id">The tool's identifier.</param>
/// <param name="Name">The name shown to the user.</param>
/// <param name="Entry">The store entry that delivers the tool.</param>
/// <param name="Brings">What the user is told they are saying yes to.</param>
/// <param name="NeedsKeys">Whether the tool needs keys to work.</param>
public sealed record UpgradeTool(string Id, string Name, StoreEntry Entry, string Brings, bool NeedsKeys);
