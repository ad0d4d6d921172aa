namespace Galmeria.Phoenix.GenieViews.UsageLogging;

/// <summary>
/// Represents the different types of usage logging
/// </summary>
public enum UsageLoggingType
{
    /// <summary>
    /// Represents program logging
    /// </summary>
    Programs,

    /// <summary>
    /// Represents wear time logging
    /// </summary>
    Time,

    /// <summary>
    /// Represents accessories logging
    /// </summary>
    Accessories
}
