/*
 * Receives audio input levels; a parameterless delegate type exists for signalling detected
 * problems.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;

public delegate void AudioInputProblemDetectedEventHandler();

public interface IAudioInputProblemDetector
{
    void RegisterAudioInputLevel(float audioLevel);
}
