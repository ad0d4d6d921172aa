namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Connection state.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        ///     Not connected
        /// </summary>
        Disconnected,

        /// <summary>
        ///     Connected
        /// </summary>
        Connected
    }
}
