/*
 * Provides an extension that wraps Phoenix medium availability callbacks in a new
 * MediumAvailabilityCallbacksWrapper for subscription to a HAL medium detection manager.
 */
using Syrora.MpHal.MediumDetectionManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class MediumAvailabilityCallbacksExtensions
    {
        internal static MediumAvailabilityCallbacksWrapper ApplyHalWrapping(
            this IMediumAvailabilityCallbacks mediumAvailabilityCallbacks)
        {
            return new MediumAvailabilityCallbacksWrapper(mediumAvailabilityCallbacks);
        }
    }
}
