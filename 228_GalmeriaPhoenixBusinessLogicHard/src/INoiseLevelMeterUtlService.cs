/*
 * Controls a sound level meter for each session and port. Start, stop and restart report success
 * as booleans, and the noise level is read synchronously.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface INoiseLevelMeterUtlService
    {
        Task<bool> TryStartSoundLevelMeterAsync(string sessionId, string port);
        Task<bool> TryStopSoundLevelMeterAsync(string sessionId, string port);
        Task<bool> TryRestartSoundLevelMeterAsync(string sessionId, string port);
        double GetBackgroundNoiseLevel(string sessionId, string port);
        /// <summary>
        /// Reports whether the meter service needs a restart for this session and port.
        /// </summary>
        bool IsServiceRestartRequired(string sessionId, string port);
    }
}
