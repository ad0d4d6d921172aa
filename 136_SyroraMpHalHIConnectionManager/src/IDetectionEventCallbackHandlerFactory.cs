/*
 * Declares creation of a detection callback handler from a given IExternalCallbackWrapper.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.HIConnectionManager;

public interface IDetectionEventCallbackHandlerFactory
{
    IDetectionEventCallbackHandler Create(IExternalCallbackWrapper externalCallbackWrapper);
}
