namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// This enum defines amount of noise suppression by specifying transition level.
    /// </summary>
    public enum NoiseSuppressionTransition
    {
        /// <summary>
        /// Ordered from least to most suppression.
        /// </summary>
        VeryLow,
        Low,
        Medium,
        High,
        VeryHigh
    }
}
