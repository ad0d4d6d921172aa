namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// CRC protection variants
    /// </summary>
    public enum CrcProtection
    {
        /// <summary>
        /// The stored values 0 and 1 select the variant, so keep them stable.
        /// </summary>
        Crc8 = 0,
        Crc16 = 1
    }
}
