namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Ping message checksum status field of ping response message used as response to a NVCRC request message.
    /// </summary>
    internal enum PingChecksumStatus : byte
    {
        /// <summary>
        /// Byte sized to match the status field in the ping response.
        /// </summary>
        Error = 0x00,
        Ok = 0x01
    }
}
