/*
 * Reports a switch as in progress when the event asks for either a client switch or a module
 * switch.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class NoahSwitchProcessStatusChangedEventExtensions
    {
        public static bool IsSwitchInProgress(this NoahSwitchProcessStatusChangedEvent e)
        {
            return e.IsClientSwitchRequested || e.IsModuleSwitchRequested;
        }
    }
}
