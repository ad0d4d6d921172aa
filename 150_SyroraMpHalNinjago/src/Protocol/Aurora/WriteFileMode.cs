namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Write modes for the file system (known as special modes)
    /// </summary>
    public enum WriteFileMode
    {
        /// <summary>
        /// ForceWrite is a high bit and may be combined with another mode.
        /// </summary>
        NormalMode = 0x00,
        Fill8Bit = 0x01,
        ReadModifyWrite8Bit = 0x02,
        ForceWrite = 0x80
    }
}
