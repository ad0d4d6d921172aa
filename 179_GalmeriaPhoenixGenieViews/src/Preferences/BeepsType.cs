namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// various beeps types
/// </summary>
public enum BeepsType
{
    /// <summary>
    /// just jingle
    /// </summary>
    OnlyJingleOn,

    /// <summary>
    /// all the beeps
    /// </summary>
    AllBeepsOn
}
