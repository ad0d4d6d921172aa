using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    /// <summary>
    /// Represents the available Bonding states.
    /// </summary>
    [DataContract]
    public enum BondingState
    {
        /// <summary>
        /// Indicates that the Instrument bonding status is not detected.
        /// This mode can only be used in the wireless scan command.
        /// </summary>
        [EnumMember]
        None,

        /// <summary>
        /// Indicates that the Instrument bonding status is in progress.
        /// This mode can only be used in the wireless scan command.
        /// </summary>
        [EnumMember]
        Bonding,

        /// <summary>
        /// Indicates that the bonding has been successful with the instrument.
        /// This mode can only be used in the wireless scan command.
        /// </summary>
        [EnumMember]
        Bonded,
        NotStarted = None,
        Initialized = 3,
        Completed = Bonded
    }

    /// <summary>
    /// Represents the BLE connection states.
    /// </summary>
    public enum BleConnectionState
    {
        /// <summary>
        /// The BLE device is connected.
        /// </summary>
        Connected,

        /// <summary>
        /// The BLE device is disconnected.
        /// </summary>
        Disconnected,
        BleConnected = Connected,
        BleDisconnected = Disconnected
    }

    /// <summary>
    /// Represents the list of all supported device types for bonded ALRETRA devices.
    /// </summary>
    public enum BondedDeviceType
    {
        /// <summary>
        /// (0x00) No device type.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// (0x01) Hearing instrument.
        /// </summary>
        HearingInstrument = 0x01,

        /// <summary>
        /// (0x02) Remote Control.
        /// </summary>
        RemoteControl = 0x02,

        /// <summary>
        /// (0x03) Tv.
        /// </summary>
        Tv = 0x03,

        /// <summary>
        /// (0x04) Newt microphone control.
        /// </summary>
        NewtMicControl = 0x04,

        /// <summary>
        /// (0x05) Audio Clip.
        /// </summary>
        AudioClip = 0x05,

        /// <summary>
        /// (0x06) Fitting dongle.
        /// </summary>
        FittingDongle = 0x06,

        /// <summary>
        /// (0x07) Simulated instrument using evosim.
        /// </summary>
        IDevice = 0x07,

        /// <summary>
        /// (0x08) Newt microphone streaming.
        /// </summary>
        NewtMicStreaming = 0x08,

        /// <summary>
        /// (0x09) Bluetooth device, ASHA type.
        /// </summary>
        Asha = 0x09,

        /// <summary>
        /// (0x0A) Bluetooth device, eBLE type.
        /// </summary>
        Eble = 0x0A,

        /// <summary>
        /// (0x0B) Dongle eBLE type.
        /// </summary>
        EbleDongle = 0x0B,

        /// <summary>
        /// (0x0C) Dongle  EPoS eBLE type.
        /// </summary>
        EbleDongleEpos = 0x0C,

        /// <summary>
        /// (0x0D) Dongle  night out eBLE type.
        /// </summary>
        EbleDongleNightOut = 0x0D,
        Unknown = 14,
        Mobile = 15,
        TwoLeftHIs = 16,
        TwoRightHIs = 17,
        LeftHI = 18,
        RightHI = 19,
        LeftEarbud = 20,
        RightEarbud = 21,
        LeftHiAndRightEarbud = 22,
        LeftEarbudAndRightHi = 23,
        TwoHIs = 24,
        TwoEarbuds = 25,
        Unclassified = 26,
        ExternalDevice = 27
    }
}
