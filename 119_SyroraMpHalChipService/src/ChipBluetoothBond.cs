namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The device bluetooth pairing status
    /// </summary>
    public enum ChipBluetoothBond
    {
        /// <summary>
        /// Values begin at 10 rather than 0, so a default of 0 matches no named member.
        /// </summary>
        None = 10,
        Bonding = 11,
        Bonded = 12,
        NoBond = 13,
        NewBond = 14,
        BondNone = None,
    }
}
