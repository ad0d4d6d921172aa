namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services;

/// <summary>
/// Adjust audio settings and Restores after done.
/// </summary>
public interface IPrepareAudioSettingsForVonageService
{
    /// <summary>
    /// Settings are adjusted on start and restored on stop, so calls should come in pairs.
    /// </summary>
    void StartListen();
    void StopListen();
}
