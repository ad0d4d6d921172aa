/*
 * Controller states passed per port to SetControllerStateAsync; TimerUpdate is the zero default.
 */
namespace Syrora.MpHal.MediumService.Common;

public enum ControllerState
{
    TimerUpdate,
    PowerOff,
    NotLaunched,
    Initialized,
    Connected,
    DataTransferBegin,
    DataTransferEnd,
    FirmwareUpdate,
    CommunicationError,
    NotConnected,
    LostConnection
}
