namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// This enum defines the directionality behaviour of noise suppression.
    /// </summary>
    public enum NoiseSuppressionDirectionality
    {
        /// <summary>
        /// Directionality modes for noise suppression. NotAvailable is a separate member, not Off.
        /// </summary>
        Off,
        Auto,
        AutoMedium,
        Full,
        NotAvailable
    }
}
