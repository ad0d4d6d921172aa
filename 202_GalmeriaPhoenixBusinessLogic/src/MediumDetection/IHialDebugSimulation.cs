using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.MediumDetection
{
    /// <summary>
    /// Enum used during detection to specify scan method.
    /// </summary>
    [DataContract]
    public enum DetectionScanMethod
    {
        /// <summary>
        /// FullScan. The scan extensively checks for all matches in the bonding lists and returns a list of devices.
        /// </summary>
        [EnumMember]
        FullScan,

        /// <summary>
        /// OnlyOneOfEachDevice. The scan stops when each device type defined in DeviceTypeMask has at least one match in the bonding list.
        /// The scan does not continue once this condition is met. The list of devices will possibly not contain all configured devices it is
        /// just a shortcut to find at least one of each type. It could for example be used to stop the scan if at least one hearing instrument type
        /// found by first scanning for Eble instruments and then stop scanning for Asha instruments. If one of the configured types are missing the
        /// detection would return devices of both types independent on scan method chosen.
        /// </summary>
        [EnumMember]
        OnlyOneOfEachDevice,

        /// <summary>
        /// Excluding unsed Tv and Newt devices checks every matching device, but stops once timeoutValue has passed.
        /// 5080 wireless protocol timeout is 6.4 seconds, the timeout value is used as timeout value in case of wireless detection.
        /// </summary>
        [EnumMember]
        QuickScan,
        Normal = 3,
        Wireless = 4,
        Wired = 5,
        Full = FullScan,
        Quick = QuickScan,
        NormalScan = Normal,
        Medium = 6
    }

    /// <summary>
    /// Enum used to inform observers about Upgrade status events.
    /// </summary>
    [DataContract]
    public enum UpgradeStatus
    {
        /// <summary>
        /// Event fired at beginning of upgrade process.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Event fired when the upgrade is completed successfully.
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// Event fired when the upgrade process fails.
        /// </summary>
        [EnumMember]
        Failed,
        FirmwareIsUpToDate = 3,
        DownloadingFirmware = 4,
        UpgradePerformed = 5,
        Progress = 6
    }

    /// <summary>
    /// Medium error Ids must introduce IErrorArgs.ErrorCode and must be one of these members.
    /// </summary>
    public static class HALErrorId
    {
        /// <summary>
        /// HIIP Security rejected exception arisen during comm process between PF and instrument. 
        /// If exception is returned on first Update request of HiData, the chip may be used.
        /// </summary>
        public const string InstrumentSecurityCheckFailure = "InstrumentSecurityCheckFailure";

        /// <summary>
        /// When verify request of instrument old HIID error occurred during PF-Instrument comm it
        /// means corresponding HA driver is not up to date. Info dialog is shown.
        /// </summary>
        public const string MediumOutdatedDriver = "MediumOutdatedDriver";

        /// <summary>
        /// Communication with instrument or dongle crashed because of some reason for example
        /// firewire PC driver error. There is no way to detect that instrument or dongle turned
        /// off or such.
        /// </summary>
        public const string MediumNotAccessible = "MediumNotAccessible";

        /// <summary>
        /// The HIIP has been rejected for some cause mostly due to PF has sent an order we
        /// wouldn't admit. It can also be cause by an instrument issue.
        /// </summary>
        public const string InstrumentVerifyFailed = "InstrumentVerifyFailed";

        /// <summary>
        /// Error occurred while detecting hearing instruments or dongles
        /// </summary>
        public const string MediumDetectionError = "MediumDetectionError";

        /// <summary>
        /// Other Error detected during update, csr error to detect. You have to show some generic
        /// error dialog to the user.
        /// </summary>
        public const string UnexpectedError = "UnexpectedError";

        /// <summary>
        /// The Chip Error Code is different from any error defined to date
        /// </summary>
        public const string MediumUndefinedError = "MediumUndefinedError";

        /// <summary>
        /// Alretra medium must be bonded first.	
        /// </summary>
        public const string AlretraMediumBondingError = "AlretraMediumBondingError";

        /// <summary>
        /// Release package is required to perform update, but is not set.
        /// </summary>
        public const string MissingReleasePackage = "MissingReleasePackage";

        /// <summary>
        /// Trying to update an instrument where battery voltage is low.
        /// </summary>
        public const string HIBatteryTooLow = "HIBatteryTooLow";

        /// <summary>
        /// Trying to update an instrument which was in the charger or in operator mode.
        /// </summary>
        public const string InstrumentInCharger = "InstrumentInCharger";

        /// <summary>
        /// NAK error detected
        /// </summary>
        public const string CommunicationWentWrong = "CommunicationWentWrong";

        /// <summary>
        /// Communication and connection lost
        /// </summary>
        public const string ConnectionLost = "ConnectionLost";

        /// <summary>
        /// CRC error detected in instrument that failed to complete a read service command.
        /// A retry is needed and if failing again a new enumeration is required.
        /// </summary>
        public const string CRCErrorInInstrument = "CRCErrorInInstrument";

        /// <summary>
        /// A detection to find HI instruments was not able to recover from any errors.
        /// </summary>
        public const string DetectUnrecoverableError = "DetectUnrecoverableError";

        /// <summary>
        /// A general undefined error in the instrument the can neither be considered a medium or protocol error.
        /// </summary>
        public const string InstrumentUndefinedError = "InstrumentUndefinedError";

        /// <summary>
        /// <para>OTA update failed during one of update steps (error type 2).</para>
        /// </summary>
        public const string InstrumentBootFailure = "InstrumentBootFailure";

        /// <summary>
        /// Incorrect bonding keys were used to connect to the device.
        /// </summary>
        public const string MediumConnectionKeyError = "MediumConnectionKeyError";

        /// <summary>
        /// The device could not be connected to within the timeout.
        /// </summary>
        public const string MediumConnectionTimeout = "MediumConnectionTimeout";

        /// <summary>
        /// Connection to the device was cancelled.
        /// </summary>
        public const string MediumConnectionCancelled = "MediumConnectionCancelled";

        /// <summary>
        /// The remote medium has disconnected.
        /// </summary>
        public const string RemoteMediumDisconnected = "RemoteMediumDisconnected";

        /// <summary>
        /// The remote medium must enable its Bluetooth adapter.
        /// </summary>
        public const string RemoteMediumBluetoothOff = "RemoteMediumBluetoothOff";
    }
}
