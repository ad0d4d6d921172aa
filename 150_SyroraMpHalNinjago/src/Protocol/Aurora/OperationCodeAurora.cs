/*
 * Names the one-byte codes for Aurora operations. Every value, from 0x00 up to 0xFE, fits the byte
 * OperationCode that Aurora operations expose.
 */
namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Is the byte burried into the first byte the 
    /// operation bytes of the operations it self.
    /// </summary>
    public enum OperationCodeAurora
    {
        GetTargetParams = 0x00,
        GetFileSystemInfo = 0x01,
        GetFileInfo = 0x02,
        ReadRam = 0x03,
        WriteRam = 0x04,
        ReadNvramFile = 0x05,
        WriteNvramFile = 0x06,
        CopyNvramToRam = 0x07,
        CopyRamToNvram = 0x08,
        CrcCheckNvramFile = 0x09,
        SetDataInRam = 0x0a,
        RawNvramRead = 0x0b,
        RawNvramWrite = 0x0c,
        NvramSetup = 0x0d,
        Reset = 0x0e,
        Resume = 0x0f,
        WriteZipImage = 0x10,
        ImageChecksum = 0x11,
        GetExtendedIdentification = 0x12,
        ReadNvramFileAndCheckCrc = 0x17,
        WriteNvramFileAndUpdateCrc = 0x18,
        GetFSCrcScratchpadSize = 0x19,
        /// <summary>
        /// The values are not listed in numeric order. 0x43 sits here, 0x14 to 0x16 follow it, and
        /// 0x3F to 0x45 come near the end, so scan the whole list before choosing a new code.
        /// </summary>
        RawNvramWriteNoErase = 0x43,
        ForceProgramMode = 0x14,
        VolumeControl = 0x15,
        GpioControl = 0x16,
        /// <summary>
        /// SoftReset is 0x89, the only code between 0x45 and the 0xFD/0xFE debug stream pair.
        /// </summary>
        SoftReset = 0x89,
        DebugStreamInput = 0xFD,
        DebugStreamOutput = 0xFE,
        ShutdownBootRegulator = 0x3F,
        PrepareDFI = 0x40,
        FinalizeDFI = 0x41,
        NvramErase = 0x42,
        WriteCertChain = 0x44,
        GetDFIStats = 0x45
    }
}
