namespace ArtistAssistant.Core.Settings;

/// <summary>
/// The accent colour the app is drawn in.
/// </summary>
public enum AccentColor
{
    /// <summary>The default.</summary>
    Cobalt,

    Ochre,
    Phthalo,
    Quinacridone,
    Vermilion,
}

/// <summary>
/// What a window's backdrop is made of.
/// </summary>
public enum WindowMaterial
{
    /// <summary>The default.</summary>
    Mica,

    MicaAlt,

    Acrylic,
    Solid,
}

/// <summary>
/// Whether animations run: as the system says, always, or never.
/// </summary>
public enum AnimationPreference
{
    /// <summary>
    /// System is zero, so an unset preference defers to the system.
    /// </summary>
    System,
    On,
    Off,
}

/// <summary>
/// What closing the main window does.
/// </summary>
public enum CloseAction
{
    /// <summary>
    /// The app goes to the tray.
    /// </summary>
    MinimizeToTray,

    /// <summary>Quit shuts down right away.</summary>
    Quit,
}

/// <summary>
/// How tightly the interface is laid out.
/// </summary>
public enum Density
{
    /// <summary>
    /// Comfortable is zero and so is the default.
    /// </summary>
    Comfortable,
    Compact,
}

/// <summary>
/// Where a fresh run begins — Home, or right where you left off once
/// that has been remembered.
/// </summary>
public enum StartPage
{
    /// <summary>
    /// Home is zero and so is the default.
    /// </summary>
    Home,

    /// <summary>
    /// The page the previous run left on, once one has ever been
    /// remembered (until then, Home).
    /// </summary>
    LastPage,
}
