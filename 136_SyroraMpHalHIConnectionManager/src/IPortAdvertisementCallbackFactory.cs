/*
 * Declares creation of an advertisement callback for a session and medium, tied to a detection
 * callback handler and a cancellation token. The two overloads differ only in the int
 * limitCallbacks parameter.
 */
using Syrora.MpHal.ChipService;
using System.Threading;

namespace Syrora.MpHal.HIConnectionManager
{
    public interface IPortAdvertisementCallbackFactory
    {
        IPortAdvertisementCallback Create(string sessionId, MediumParameters mediumParameters,
            IDetectionEventCallbackHandler detectionEventCallbackHandler, int limitCallbacks, CancellationToken cancellationToken);
        IPortAdvertisementCallback Create(string sessionId, MediumParameters mediumParameters,
            IDetectionEventCallbackHandler detectionEventCallbackHandler, CancellationToken cancellationToken);
    }
}
