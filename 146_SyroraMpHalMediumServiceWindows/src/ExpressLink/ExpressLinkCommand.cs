/*
 * Byte codes for ExpressLink programmer commands and for driver return status. CA1027 is
 * suppressed because each value is a single code, not a combinable bit flag. Command values are
 * grouped by function rather than listed in numeric order.
 */
namespace Syrora.MpHal.MediumService.Windows.ExpressLink;

#pragma warning disable CA1027

internal enum ExpressLinkCommand
{
    StatusRequest = 0x80,
    SetVoltageLevel = 0x82,
    SetFlushCountLength = 0x83,
    SetProgrammingSpeed = 0x84,
    ReadSerialNumber = 0x8b,
    IC5MissionFirmwareRecoveryCommand = 0x85,
    WriteIC7PktToCache = 0x89,
    ReadIC7PktFromCache = 0x8a,
    ReadHearingAidCurrent = 0x81,
    JumpToProgrammerBootloader = 0x90,
    StoreAmmeterCalibrationValues = 0x87,
    ReadAmmeterCalibrationValues = 0x88,
    DAITesterStartSigGenAt1000Hz = 0xA0,
    DAITesterSetFrequency250_8000Hz = 0xA1,
    DAITesterStopSigGen = 0xA2,
    DAITesterSetResistors50_25000Ohm = 0xA5,
    DAITesterIncrementResistorValues = 0xA6,
    DAITesterDecrementResistorValues = 0xA7,
    DAITesterStoreResistorValuesInEE = 0xA8,
    DAITesterReadResistorValues = 0xA9,
    DAITesterReadResistorValuesFromEE = 0xAA
}

/// <summary>
/// UNKNOWN is -1, outside the 0x00–0xFF range of the other codes, so it can stand for a value
/// matching no defined code without colliding with one.
/// </summary>
internal enum ExpressLinkReturnCode
{
    SI_SUCCESS = 0x00,
    SI_DEVICE_NOT_FOUND = 0xFF,
    SI_INVALID_HANDLE = 0x01,
    SI_READ_ERROR = 0x02,
    SI_RX_QUEUE_NOT_READY = 0x03,
    SI_WRITE_ERROR = 0x04,
    SI_RESET_ERROR = 0x05,
    SI_INVALID_PARAMETER = 0x06,
    SI_INVALID_REQUEST_LENGTH = 0x07,
    SI_DEVICE_IO_FAILED = 0x08,
    SI_INVALID_BAUDRATE = 0x09,
    SI_FUNCTION_NOT_SUPPORTED = 0x0a,
    SI_GLOBAL_DATA_ERROR = 0x0b,
    SI_SYSTEM_ERROR_CODE = 0x0c,
    SI_READ_TIMED_OUT = 0x0d,
    SI_WRITE_TIMED_OUT = 0x0e,
    SI_IO_PENDING = 0x0f,
    UNKNOWN = -1
}
