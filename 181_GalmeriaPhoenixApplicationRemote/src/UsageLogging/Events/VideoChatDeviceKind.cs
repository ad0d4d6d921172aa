/*
 * Which video chat device an event concerns: the camera or the microphone.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum VideoChatDeviceKind
{
    Camera,
    Microphone
}
