namespace Syrora.MpHal.InSituAudiometryManager;

using System.Threading.Tasks;

/// <summary>
/// Per session and port control of in-situ audiometry. Which calls are allowed depends on the
/// controller's current state; calls outside it throw InvalidOperationException.
/// </summary>
public interface IInSituController
{
    /// <summary>
    /// Activate the InSitu functionality.
    /// </summary>
    /// <returns> A task.</returns>
    Task ActivateAsync();

    /// <summary>
    /// Deactivate the InSitu functionality.
    /// </summary>
    /// <returns>A task.</returns>
    Task DeactivateAsync();

    /// <summary>
    /// Get the background noise level.
    /// </summary>
    /// <returns>A Task providing the background noise level in dB-A.</returns>
    Task<double> GetBackgroundNoiseLevelAsync();

    /// <summary>
    /// Start pulsed tones.
    /// </summary>
    /// <param name="signalLevel">Sound level in dB HL.</param>
    /// <param name="frequency">Tone frequency (Hz).</param>
    /// <returns>A task.</returns>
    Task StartPulsedTonesAsync(double signalLevel, double frequency);

    /// <summary>
    /// Start a single tone pulse.
    /// </summary>
    /// <param name="signalLevel">Sound level in dB HL.</param>
    /// <param name="frequency">Tone frequency (Hz).</param>
    /// <returns>A task.</returns>
    Task StartSinglePulsedToneAsync(double signalLevel, double frequency);

    /// <summary>
    /// Start a pure tone.
    /// </summary>
    /// <param name="signalLevel">Sound level in dB HL.</param>
    /// <param name="frequency">Tone frequency (Hz).</param>
    /// <returns>A task.</returns>
    Task StartPureToneAsync(double signalLevel, double frequency);

    /// <summary>
    /// Stop pure or pulsed tones.
    /// </summary>
    /// <returns>A task.</returns>
    Task StopTonesAsync();

    /// <summary>
    /// Start talk-over.
    /// </summary>
    /// <returns>A task.</returns>
    Task StartTalkOverAsync();

    /// <summary>
    /// Stop talk-over.
    /// </summary>
    /// <returns>A task.</returns>
    Task StopTalkOverAsync();
}
