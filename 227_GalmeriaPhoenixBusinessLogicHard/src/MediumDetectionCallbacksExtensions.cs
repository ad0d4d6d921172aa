/*
 * Provides an extension that wraps Phoenix medium detection callbacks in a new
 * MediumDetectionCallbacksWrapper, ready for subscription to a HAL manager.
 */
using Syrora.MpHal.MediumDetectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class MediumDetectionCallbacksExtensions
    {
        internal static MediumDetectionCallbacksWrapper ApplyHalWrapping(
            this IMediumDetectionCallbacks mediumDetectionCallbacks)
        {
            return new MediumDetectionCallbacksWrapper(mediumDetectionCallbacks);
        }
    }
}
