namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Enumeration of possible states that Bluetooth bond may be in.
    /// </summary>
    /// <remarks>
    /// this class is copied from:
    /// /Android/platforms/android-30/android/bluetooth/BluetoothDevice.java
    /// </remarks>
    public enum BluetoothBond
    {
        /// <summary>
        ///     Indicates the remote device is not bonded (paired).
        ///     <para />
        ///     A shutdown may also publish this state on removing a remote device
        ///     without unbonding it from the ACL low-level protocol.
        /// </summary>
        None = 10,

        /// <summary>
        ///     Indicates bonding (pairing) is in progress with the remote device.
        /// </summary>
        Bonding = 11,

        /// <summary>
        ///     Indicates the remote device is bonded (paired).
        ///     <para />
        ///     Devices are generally bonded prior to an ACL connection
        ///     for providing link keys, but dynamically negotiated link keys
        ///     are also supported.
        /// </summary>
        Bonded = 12,
        NoBond = 13,
        NewBond = 14,
    }
}
