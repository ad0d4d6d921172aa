/*
 * Declares start and stop calls for listening to audio-video interruptions.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services;

public interface IAudioVideoInterruptionService
{
    void StartListen();
    void StopListen();
}
