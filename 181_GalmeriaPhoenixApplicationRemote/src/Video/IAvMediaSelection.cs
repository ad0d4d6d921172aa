/*
 * Current audio and video selection: camera and microphone by name, plus blur, mute and
 * camera-disabled flags, all settable.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;

public interface IAvMediaSelection
{
    string SelectedCameraName { get; set; }
    string SelectedMicrophoneName { get; set; }
    bool VideoBackgroundBlurEnabled { get; set; }
    bool IsMicrophoneMuted { get; set; }
    bool IsCameraDisabled { get; set; }
}
