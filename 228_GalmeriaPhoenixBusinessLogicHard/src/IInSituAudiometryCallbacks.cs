/*
 * Reports in-situ audiometry measurement status changes for each session and port.
 */
using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IInSituAudiometryCallbacks
    {
        void StatusChanged(string sessionId, string port, MeasurementStatus status);
    }
}
