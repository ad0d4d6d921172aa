#region Using Directives

using System;

#endregion

namespace Galmeria.Cosmos
{
    /// <summary>
    ///     The GATT client configuration to use when subscribing to value
    ///     changed events of GATT characteristics.
    /// </summary>
    [Flags]
    public enum GattClientConfiguration : ushort
    {
        /// <summary>
        ///     None.
        /// </summary>
        None = 0,

        /// <summary>
        ///     Notifications.
        /// </summary>
        Notification = 1,

        /// <summary>
        ///     Indications.
        /// </summary>
        Indication = 2,
        // Names the callers use.
        NONE = None, NOTIFICATION = Notification, INDICATION = Indication,
    }

    /// <summary>
    /// ScanWindow must not exceed ScanInterval; a window equal to the interval scans without a
    /// break.
    /// </summary>
    public struct ScanningParams
    {
        public bool EnableActiveScanning;
        public BdAddrType OwnAddress;
        public ushort ScanInterval;
        public ushort ScanWindow;
    }
}
