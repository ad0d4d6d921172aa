namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Operation statuses based on Aurora Transport Documentation. 
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>
        /// Hex values as the instrument reports them. 0x0A to 0x0F and 0x13 onward are not defined.
        /// </summary>
        Ok = 0x0,
        EndOfFile = 0x1,
        WrongBlockNumber = 0x2,
        CrcError = 0x3,
        FileNotExist = 0x4,
        OutOfBounds = 0x5,
        WriteProtectedFile = 0x6,
        UnsupportedFileType = 0x7,
        FileOffsetError = 0x8,
        IllegalMode = 0x9,
        UnknownSpecialMode = 0x10,
        HardwareError = 0x11,
        GZipError = 0x12,
        ResumeError = 0xEE,
        /// <summary>
        /// Placed last, although its value 0x0A lies below UnknownSpecialMode.
        /// </summary>
        VoltageError = 0x0A // Too high or low voltage
    }
}
