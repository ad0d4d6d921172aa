/*
 * Callbacks given to UpgradeMediumAsync. They report upgrade errors and status changes, each
 * status change with an integer progress value.
 */
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IMediumUpgradeCallbacks
    {
        void UpgradeError(string sessionId, string errorId, string message);
        void UpgradeStatusChanged(string sessionId, UpgradeStatus status, int progress);
    }
}
