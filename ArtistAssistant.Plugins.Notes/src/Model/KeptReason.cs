namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>Why a session document's content is on disk. Session = the auto-saved session copy; Discarded = a
/// rescued abandoned buffer.</summary>
public enum KeptReason { Session, Discarded }
