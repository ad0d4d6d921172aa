/*
 * Receives the availability changes started by
 * IMediumDetectionManager.StartMonitoringAvailableMediums.
 */
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IMediumAvailabilityCallbacks
    {
        void AvailabilityChanged(string sessionId, ProgrammingMedium medium);
    }
}
