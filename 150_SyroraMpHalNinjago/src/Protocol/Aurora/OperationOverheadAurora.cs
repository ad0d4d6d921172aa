/*
 * Gives an overhead size for each named operation. The names mirror OperationCodeAurora, but these
 * values are sizes rather than codes, and several codes there have no entry here.
 */
namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Software overhead per custom operation
    /// </summary>
    public enum OperationOverheadAurora
    {
        GetTargetParams = 7,
        GetFileSystemInfo = 9,
        GetFileInfo = 10,
        ReadRam = 6,
        WriteRam = 6,
        ReadNvramFile = 8,
        WriteNvramFile = 8,
        CopyNvramToRam = 4,
        CopyRamToNvram = 4,
        CrcCheckNvramFile = 4,
        SetDataInRam = 10,
        RawNvramRead = 7,
        RawNvramWrite = 7,
        NvramSetup = 7,
        /// <summary>
        /// Reset adds no overhead.
        /// </summary>
        Reset = 0,
        Resume = 3,
        WriteZipImage = 5,
        ImageChecksum = 6,
        ReadNvramFileAndCheckCrc = 8,
        WriteNvramFileAndUpdateCrc = 9,
        GetFSCrcScratchpadSize = 6,
        ForceProgramMode = 20,
        VolumeControl = 21,
        GpioControl = 22,
        /// <summary>
        /// These two take the same numbers as their operation codes, 0xFD and 0xFE (253 and 254).
        /// </summary>
        DebugStreamInput = 0xFD,
        DebugStreamOutput = 0xFE
    }
}
