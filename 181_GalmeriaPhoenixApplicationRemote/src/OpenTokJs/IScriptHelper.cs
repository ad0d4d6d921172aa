/*
 * Builds script strings for the OpenTok JavaScript layer, covering the video check, device
 * selection, session start, audio and video toggles, and blur.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs;

public interface IScriptHelper
{
    string CreateInitializeVideoCheck(bool blurVideoBackground);

    string CreateSelectAudioDevice(string deviceId);

    string CreateSelectVideoDevice(string deviceId);

    /// <summary>
    /// Combines the session credentials, the chosen device IDs and the initial blur and publish
    /// flags into one start script.
    /// </summary>
    string CreateStartSession(string apiKey, string sessionId, string token, string audioDeviceId, string cameraDeviceId, bool blurVideoBackground, bool publishVideo, bool publishAudio);

    string CreateToggleAudio();

    string CreateToggleVideo();

    string CreateApplyBlur(bool enable);
}
