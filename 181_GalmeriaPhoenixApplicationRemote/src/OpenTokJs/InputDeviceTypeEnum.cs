/*
 * Distinguishes audio input devices from video input devices.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs;

public enum InputDeviceTypeEnum
{
    AudioInput,
    VideoInput
}
