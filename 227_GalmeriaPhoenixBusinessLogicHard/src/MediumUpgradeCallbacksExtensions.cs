/*
 * Provides an extension that wraps Phoenix medium upgrade callbacks in a new
 * MediumUpgradeCallbacksWrapper, ready to subscribe to a HAL manager.
 */
using Syrora.MpHal.MediumDetectionManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class MediumUpgradeCallbacksExtensions
    {
        internal static MediumUpgradeCallbacksWrapper ApplyHalWrapping(
            this IMediumUpgradeCallbacks mediumUpgradeCallbacks)
        {
            return new MediumUpgradeCallbacksWrapper(mediumUpgradeCallbacks);
        }
    }
}
