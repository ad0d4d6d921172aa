/*
 * Declares monitoring start, status query and stop; start takes upgrade-check and continue flags.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public interface IMediumWatcher
    {
        void StartMonitoring(bool checkUpgrade, bool continueMonitoring);
        bool IsStarted();
        void StopMonitoring();
    }
}
