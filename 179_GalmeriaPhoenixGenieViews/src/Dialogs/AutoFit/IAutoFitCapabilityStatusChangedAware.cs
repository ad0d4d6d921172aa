/*
 * Receives auto-fit capability changes, each passed as an AutoFitCapabilityChangedEvent.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.GenieViews.Dialogs.AutoFit
{
    public interface IAutoFitCapabilityStatusChangedAware
    {
        void CapabilityStatusChanged(AutoFitCapabilityChangedEvent e);
    }
}
