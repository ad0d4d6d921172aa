namespace Galmeria.Phoenix.GenieViews.HiSideIndicator;

/// <summary>
/// Represents the different sizes for the HiSideIndicator
/// </summary>
public enum HiSideIndicatorSize
{
    /// <summary>
    /// Small
    /// </summary>
    S,

    /// <summary>
    /// Medium
    /// </summary>
    M,

    /// <summary>
    /// Large
    /// </summary>
    L,
}
