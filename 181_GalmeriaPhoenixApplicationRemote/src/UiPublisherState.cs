/*
 * A mutable holder for video-mute, audio-mute and camera-availability flags.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;

public class UiPublisherState
{
    public bool IsVideoMuted { get; set; }

    public bool IsAudioMuted { get; set; }

    public bool IsCameraAvailable { get; set; }
}
