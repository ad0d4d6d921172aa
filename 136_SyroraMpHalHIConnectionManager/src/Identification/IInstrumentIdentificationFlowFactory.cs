/*
 * Declares creation of an identification flow for a session, given a detection callback handler, a
 * cancellation token, and bonded and wireless flags.
 */
using System.Threading;

namespace Syrora.MpHal.HIConnectionManager.Identification;

public interface IInstrumentIdentificationFlowFactory
{
    IInstrumentIdentificationFlow Create(string sessionId, IDetectionEventCallbackHandler detectionEventCallbackHandler, CancellationToken cancellationToken, bool isBonded, bool supportWireless);
}
