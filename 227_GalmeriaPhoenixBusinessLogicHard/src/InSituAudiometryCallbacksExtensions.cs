/*
 * Provides an extension that wraps Phoenix in-situ audiometry callbacks in a new
 * InSituAudiometryCallbacksWrapper, ready to subscribe to a HAL manager.
 */
using Syrora.MpHal.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class InSituAudiometryCallbacksExtensions
    {
        internal static InSituAudiometryCallbacksWrapper ApplyHalWrapping(
            this IInSituAudiometryCallbacks inSituAudiometryCallbacks)
        {
            return new InSituAudiometryCallbacksWrapper(inSituAudiometryCallbacks);
        }
    }
}
