/*
 * Builds a new DetectionEventCallbackHandler on each call around the given wrapper, without
 * checking it for null or caching it.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.HIConnectionManager
{
    public class DetectionEventCallbackHandlerFactory : IDetectionEventCallbackHandlerFactory
    {
        /// <inheritdoc />
        public IDetectionEventCallbackHandler Create(IExternalCallbackWrapper externalCallbackWrapper)
        {
            return new DetectionEventCallbackHandler(externalCallbackWrapper);
        }
    }
}
