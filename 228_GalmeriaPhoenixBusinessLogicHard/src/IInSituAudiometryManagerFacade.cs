using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// WCF facade over in-situ audiometry. Activation and deactivation report success through their
    /// bool result instead of faults, so callers must check it. Tone and talk-over operations are
    /// synchronous and return nothing, so a failure there cannot be seen through a return value.
    /// Level and frequency use two decimal places, for example -12.45.
    /// </summary>
    [ServiceContract]
    public interface IInSituAudiometryManagerFacade
    {
        /// <summary>
        /// Send necessary data to the device in order to activate the patient test
        /// </summary>
        [OperationContract]
        Task<bool> TryActivateAsync(string sessionId, string port, IInSituAudiometryCallbackFacade callbacks);

        /// <summary>
        /// Disable the patient test
        /// </summary>
        [OperationContract]
        Task<bool> TryDeactivateAsync(string sessionId, string port);

        /// <summary>
        /// Get a sound level meter value of the hearing aid.
        /// </summary>
        /// <returns>
        /// Background noise level in the hearing aids measurement microphones
        /// </returns>
        [OperationContract]
        double GetBackgroundNoiseLevelLegacy(string sessionId, string port);

        /// <summary>
        /// Start a pure tone
        /// </summary>
        /// <param name="signalLevel">2 digits after dot, fx -12.45</param>
        /// <param name="frequency">2 digits after dot, fx 123.45</param>
        [OperationContract]
        void StartPureTone(string sessionId, string port, double signalLevel, double frequency);

        /// <summary>
        /// Start pulsed tone
        /// </summary>
        /// <param name="signalLevel">2 digits after dot, fx -12.45</param>
        /// <param name="frequency">2 digits after dot, fx -12.45</param>
        [OperationContract]
        void StartPulsedTones(string sessionId, string port, double signalLevel, double frequency);

        /// <summary>
        /// Start single pulsed tone
        /// </summary>
        /// <param name="signalLevel">2 digits after dot, fx -12.45</param>
        /// <param name="frequency">2 digits after dot, fx -12.45</param>
        [OperationContract]
        void StartSinglePulsedTone(string sessionId, string port, double signalLevel, double frequency);

        /// <summary>
        /// Stop all tones
        /// </summary>
        [OperationContract]
        void StopTones(string sessionId, string port);

        /// <summary>
        /// Activate the microphone able to pick up audio from outside
        /// </summary>
        [OperationContract]
        void StartTalkOver(string sessionId, string port);

        /// <summary>
        /// Deactivate the option to talk over signals send to the device, ie. stop the microphone from picking up audio from outside
        /// </summary>
        [OperationContract]
        void StopTalkOver(string sessionId, string port);
    }
}
