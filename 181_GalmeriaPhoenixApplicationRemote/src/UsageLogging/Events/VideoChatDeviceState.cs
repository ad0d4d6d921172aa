/*
 * Whether a video chat device was turned on or turned off.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum VideoChatDeviceState
{
    TurnedOn,
    TurnedOff
}
