namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Decides whether a requested interactive session may be turned into an exclusive one.
    /// </summary>
    public enum SessionTransitionMode
    {
        /// <summary>
        /// Honor the requested mode
        /// </summary>
        Normal,
        /// <summary>
        /// Force transition to exclusive if requested mode is interactive
        /// </summary>
        Transfer
    }
}
