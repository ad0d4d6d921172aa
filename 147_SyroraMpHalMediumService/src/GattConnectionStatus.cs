namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Indicates the GATT connection status between app and selected GAP device.
    /// </summary>
    public enum GattConnectionStatus
    {
        /// <summary>
        ///     Indicates that the GAP device is disconnected.
        /// </summary>
        GattDisconnected = 0,

        /// <summary>
        ///     Indicates that the GAP device is connected.
        /// </summary>
        GattConnected
    }
}
