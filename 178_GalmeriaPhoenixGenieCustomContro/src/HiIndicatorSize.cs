namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// This enum defines hi indicator sizes.
    /// </summary>
    public enum HiIndicatorSize
    {
        /// <summary>
        /// Small size.
        /// </summary>
        S,
        /// <summary>
        /// Medium size.
        /// </summary>
        M,
        /// <summary>
        /// Large size.
        /// </summary>
        L
    }
}
