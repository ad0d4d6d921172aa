using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// In-situ audiometry on one instrument port. ActivateAsync must run before tones or talk-over
    /// are started, and the registered callbacks receive status changes until DeactivateAsync is
    /// called. Signal level and frequency are used with two decimal places, for example -12.45 and
    /// 123.45, so finer precision should not be relied on. StopTonesAsync stops every running tone
    /// type at once, so starting one tone type does not require stopping the others individually.
    /// Talk-over switches the instrument microphone so the wearer can hear outside speech while
    /// tests are running.
    /// </summary>
    public interface IInSituAudiometryManager
    {
        /// <summary>
        /// Send necessary data to the device in order to activate the patient test
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="callbacks"></param>
        Task ActivateAsync(string sessionId, string port, IInSituAudiometryCallbacks callbacks);

        /// <summary>
        /// Disable the patient test
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task DeactivateAsync(string sessionId, string port);

        /// <summary>
        /// Get a sound level meter value of the hearing aid.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns>
        /// Background noise level in the hearing aids measurement microphones.
        /// </returns>
        Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port);

        /// <summary>
        ///  Start a pure tone
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="signalLevel">
        /// 2 digits after dot, fx -12.45
        /// </param>
        /// <param name="frequency">
        /// 2 digits after dot, fx 123.45
        /// </param>
        Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency);

        /// <summary>
        /// Start pulsed tone
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="signalLevel">2 digits after dot, fx -12.45</param>
        /// <param name="frequency">2 digits after dot, fx -12.45</param>
        Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency);

        /// <summary>
        /// Start single pulsed tone
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="signalLevel">2 digits after dot, fx -12.45</param>
        /// <param name="frequency">2 digits after dot, fx -12.45</param>
        Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency);

        /// <summary>
        /// Stop all tones
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task StopTonesAsync(string sessionId, string port);

        /// <summary>
        /// Activate the microphone able to pick up audio from outside
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task StartTalkOverAsync(string sessionId, string port);

        /// <summary>
        /// Deactivate the option to talk over signals send to the device, ie. stop the microphone from picking up audio from outside
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task StopTalkOverAsync(string sessionId, string port);
    }
}
