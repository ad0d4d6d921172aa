/*
 * Command name strings for toggling audio, video and blur and for refreshing the session; the
 * refresh constant's value ends in RefreshSession.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;

public static class VideoCommandNames
{
    public const string RemoteAssistanceToggleAudio = "RemoteAssistance.ToggleAudio";
    public const string RemoteAssistanceToggleVideo = "RemoteAssistance.ToggleVideo";
    public const string RemoteAssistanceToggleBlur = "RemoteAssistance.ToggleBlur";
    public const string RemoteAssistanceRefresh = "RemoteAssistance.RefreshSession";
}
