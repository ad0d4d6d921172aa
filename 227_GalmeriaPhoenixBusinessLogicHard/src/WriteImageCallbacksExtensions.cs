/*
 * Provides an extension that wraps Phoenix write-image callbacks in a new
 * WriteImageCallbacksWrapper for use with a HAL manager.
 */
using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class WriteImageCallbacksExtensions
    {
        internal static WriteImageCallbacksWrapper ApplyHalWrapping(
            this IWriteImageCallbacks writeImageCallbacks)
        {
            return new WriteImageCallbacksWrapper(writeImageCallbacks);
        }
    }
}
