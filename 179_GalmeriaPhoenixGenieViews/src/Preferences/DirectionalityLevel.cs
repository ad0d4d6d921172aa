namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Directionality Microphone Level.
/// </summary>
public enum DirectionalityLevel
{
    /// <summary>
    /// Very Low.
    /// </summary>
    VeryLow,

    /// <summary>
    /// Low.
    /// </summary>
    Low,

    /// <summary>
    /// Moderate.
    /// </summary>
    Moderate,

    /// <summary>
    /// High.
    /// </summary>
    High,

    /// <summary>
    /// Very High.
    /// </summary>
    VeryHigh
};
