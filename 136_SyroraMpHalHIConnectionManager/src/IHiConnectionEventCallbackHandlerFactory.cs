/*
 * Declares creation of a connection callback handler from a given IExternalCallbackWrapper.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.HIConnectionManager;

public interface IHiConnectionEventCallbackHandlerFactory
{
    IHiConnectionEventCallbackHandler Create(IExternalCallbackWrapper externalCallbackWrapper);
}
