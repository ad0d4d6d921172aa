namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Graph Category Types
/// </summary>
public enum PrintGraphCategory
{
    /// <summary>
    /// Undefined Print Type
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Audiological View
    /// </summary>
    AudiologicalView,

    /// <summary>
    /// SP Logram
    /// </summary>
    SPLogram,

    /// <summary>
    /// F Logram
    /// </summary>
    FLogram,

    /// <summary>
    /// Technical View
    /// </summary>
    TechnicalView
}
