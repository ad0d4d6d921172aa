namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Type of directionality.
/// </summary>
public enum DirectionalityType
{
    /// <summary>
    /// OpenAutomatic
    /// </summary>
    OpenAutomatic,

    /// <summary>
    /// FullDirectional
    /// </summary>
    FullDirectional,

    /// <summary>
    /// PinnaOmni
    /// </summary>
    PinnaOmni
};
