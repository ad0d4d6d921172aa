/*
 * Defines an asynchronous contract for in-situ audiometry in which every operation names a session
 * and a port, covering activation, background-noise reading, tone playback and talk-over, while
 * status changes come back through an event tagged with the same session and port.
 */
namespace Syrora.MpHal.InSituAudiometryManager
{
    using System;
    using System.Threading.Tasks;

    public interface IInSituAudiometryManager
    {
        event EventHandler<InSituStatusChangedEventArgs> InSituStatusChanged;

        Task ActivateAsync(string sessionId, string port);

        Task DeactivateAsync(string sessionId, string port);

        Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port);

        Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency);

        Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency);

        Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency);

        Task StopTonesAsync(string sessionId, string port);

        Task StartTalkOverAsync(string sessionId, string port);

        Task StopTalkOverAsync(string sessionId, string port);
    }
}
