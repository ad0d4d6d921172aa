namespace Galmeria.Phoenix.GenieViews.ReusableParts.Batteries;

/// <summary>
/// Represents the different layouts of the Battery Level UI.
/// </summary>
public enum Layout
{
    /// <summary>
    /// Normal layout
    /// </summary>
    Normal,

    /// <summary>
    /// Compact layout
    /// </summary>
    Compact
}
