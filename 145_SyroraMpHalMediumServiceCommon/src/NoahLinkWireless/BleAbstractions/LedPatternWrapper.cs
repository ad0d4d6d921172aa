/*
 * Named LED patterns, passed as left and right pairs to ICPDeviceWrapper.SetLedsAsync and to the
 * facade's SetLedPatternsAsync. Values count up from 0 in declaration order, so inserting a member
 * renumbers every later one.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public enum LedPatternWrapper
{
    Connected,
    DataTransfer,
    FirmwareUpdate,
    Launched,
    LostConnection,
    None,
    NotConnected,
    NotLaunched,
    PowerOff,
    TestRunning,

    // Names the Windows programmer libraries map.
    Ack,
    Failure,
    Pairing,
    PairDefined,
    PairUndefined,
    SolidBlueLed,
    Usb,
    ClearPairs,
    NoPower,
    SolidBlue
}
