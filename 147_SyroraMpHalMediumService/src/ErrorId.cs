/*
 * Numbers the medium error codes: values 0 to 51 run in sequence, and extra or alias names sit at
 * 200 and above, with some reusing earlier values.
 */
namespace Syrora.MpHal.MediumService
{
    public enum ErrorId
    {
        /// <summary>
        /// Zero is the default of an uninitialized ErrorId, so an unset field reads as Undefined.
        /// </summary>
        Undefined = 0,
        MediumDriverTooOld = 1,
        MediumFirmwareTooOld = 2,
        MediumDriverOrFirmwareTooOld = 3,
        MediumUpgradeError = 4,
        MediumDetectionError = 5,
        AlretraMediumError = 6,
        MediumPowerOff = 7,
        MediumBatteryLow = 8,
        /// <summary>
        /// ErrorCondition has a member of the same name with value 1, so a cast between the two
        /// enums does not keep the meaning.
        /// </summary>
        ConnectionLinkNack = 9,
        AlretraMediumBondingError = 10,
        MediumNotAccessible = 11,
        MediumNotOpen = 12,
        PortNotConnected = 13,
        GattDisconnectedByHearingAid = 14,
        GattUndefinedDisconnectError = 15,
        GattConnectionTimeout = 16,
        GattConnectionFailed = 17,
        GattOperationTimeout = 18,
        KnownBleDevicesNotBonded = 19,
        MediumConnectionKeyError = 20,
        MediumConnectionTimeout = 21,
        MediumConnectionCancelled = 22,
        RemoteMediumDisconnected = 23,
        RemoteMediumBluetoothOff = 24,
        RemoteMediumConnectionLost = 25,
        OperationCancelled = 26,
        DetectionTimeout = 27,
        BondRemoved = 28,

        // Errors the medium controllers report.
        OpenFailed = 29,
        DiagnosticDeviceNotFound = 30,
        DiagnosticDeviceNotConnected = 31,
        MediumUnknownError = 32,
        HiProDriverVersionTooOld = 33,
        HiProFirmwareVersionTooOld = 34,
        HiProFaultyVersionInfo = 35,
        HiProOpenOperationFailed = 36,
        HiProReceiveTimeOut = 37,
        HiProCommunicationFailed = 38,
        General = 39,
        MessagingFailure = 40,
        MediumNotAvailable = 41,
        MediumInstrumentNotFound = 42,
        MediumOperationCanceled = 43,
        MediumKeyNotFoundOrHasInvalidValue = 44,
        MediumTimeout = 45,
        MediumDetectionFailed = 46,
        WindowsBluetoothLEUnavaliable = 47,
        MC_INVALID_ARGUMENT = 48,
        MEDIUM_USB_NOT_CONNECTED = 49,
        IOREGISTRY_MATCHING_FAILED = 50,
        NoNoahLinkWirelessFoundException = 51,

        // Names the Windows media use for existing values.
        MediumFirmwareVersionTooOld = MediumFirmwareTooOld,
        /// <summary>
        /// Starting at 200 leaves a gap after 51, so new sequential codes can be added below
        /// without colliding.
        /// </summary>
        MediumError = 200,
        Unknown = 201,
        E500_IS_UNKNOWN_ERROR = 202,
        MEDIUM_BOND_LOST = 203,
        InvalidDfuState = 204,
        /// <summary>
        /// Shares the value 9 with ConnectionLinkNack, and Enum.ToString for 9 may return either
        /// name.
        /// </summary>
        NoAcknowledgeFromDevice = ConnectionLinkNack,
    }
}
