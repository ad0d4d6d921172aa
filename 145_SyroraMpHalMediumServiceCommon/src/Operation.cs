namespace Syrora.MpHal.MediumService.Common;

/// <summary>
/// Values are explicit and not contiguous: 0x0B to 0x0F are unassigned. New members need explicit
/// values, and existing members must keep theirs wherever the numbers are stored or sent.
/// </summary>
public enum Operation
{
    /// <summary>
    ///     Operation is not defined
    /// </summary>
    Undefined = 0x00,

    /// <summary>
    ///     ReadRam operation.
    /// </summary>
    ReadRam = 0x01,
    /// <summary>
    ///     ReadEeprom operation.
    /// </summary>
    ReadEeprom = 0x02,
    /// <summary>
    ///     WriteRam operation.
    /// </summary>
    WriteRam = 0x03,
    /// <summary>
    ///     WriteEeprom operation.
    /// </summary>
    WriteEeprom = 0x04,
    /// <summary>
    ///     Recall operation.
    /// </summary>
    Recall = 0x05,
    /// <summary>
    ///     Function operation.
    /// </summary>
    Function = 0x06,
    /// <summary>
    ///     RawSend operation.
    /// </summary>
    RawSend = 0x07,
    /// <summary>
    ///     RawReceive operation.
    /// </summary>
    RawReceive = 0x08,
    /// <summary>
    ///     RawSendAndReceive operation.
    /// </summary>
    RawSendAndReceive = 0x09,
    /// <summary>
    ///     Identification operation.
    /// </summary>
    Identification = 0x0A,

    /// <summary>
    ///     CheckParameterDone
    /// </summary>
    CheckParameterDone = 0x10,

    /// <summary>
    ///     SetParameter
    /// </summary>
    SetParameter = 0x11,
    /// <summary>
    ///     GetParameter
    /// </summary>
    GetParameter = 0x12,

    /// <summary>
    ///     Reset
    /// </summary>
    Reset = 0x13,

    // The ExpressLink port controller's names: identification and a raw send-and-receive.
    IDENTIFY = Identification,
    READ_WRITE_EEPROM = RawSendAndReceive,
}
