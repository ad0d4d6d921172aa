namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Starts at 1, so a default of 0 is not a named connection type.
    /// </summary>
    public enum ConnectionTypes
    {
        Normal = 1,
        DeviceUpdate = 2,
        DeviceInitialize = 3,
        /// <summary>
        /// The names the chip controller states check with HasFlag: the normal connection, the device-update
        /// connection and the device-initialize (DFI) connection.
        /// </summary>
        Standard = Normal,
        Critical = DeviceUpdate,
        Miscellaneous = DeviceInitialize,
        Debugger,
        Bluetooth = Normal,
    }
}
