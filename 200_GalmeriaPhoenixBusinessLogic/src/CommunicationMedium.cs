/*
 * Values run implicitly from 0 (ALRETRA) to 33 (WirelessMediumDirectConnection), then continue
 * with explicit values.
 */
namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The media instruments are programmed through.
/// </summary>
public enum CommunicationMedium
{
    ALRETRA,
    AcoustiCom,
    Air,
    Anywhere,
    BluetoothProgrammer,
    Charger,
    Cic,
    ExpressLink,
    GpIr,
    GrabberBox,
    GrabberChip,
    HIPRO3,
    IRDA,
    InSitu,
    Lightning,
    MicroUsb,
    NeuroL,
    NfmiProgrammer,
    NoahLinkWireless,
    None,
    Paeds,
    Pod,
    Programmer,
    RA,
    Remote,
    Standard,
    Telriria,
    TelririaProgrammer,
    Unknown,
    Usb,
    UsbCableMediumDirectConnection,
    WifiProgrammer,
    Wireless,
    WirelessMediumDirectConnection,
    /// <summary>
    /// The explicit values 34 to 37 continue right after WirelessMediumDirectConnection (33), so no
    /// number is skipped or reused.
    /// </summary>
    WiredSerial = 34,
    WirelessPairing = 35,
    WirelessReconnect = 36,
    WirelessRemoteAssistance = 37,
    /// <summary>
    /// RemoteAssistance equals WirelessRemoteAssistance (37), so the two compare equal and parse to
    /// the same value.
    /// </summary>
    RemoteAssistance = WirelessRemoteAssistance
}
