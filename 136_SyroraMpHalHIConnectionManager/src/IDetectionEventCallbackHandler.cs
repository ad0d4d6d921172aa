/*
 * Declares a per-session detection callback sink with three notification methods, one for an
 * error, one for a state change and one for a detected instrument. Each method has an event with a
 * matching name and argument type for subscribers. ProcessOutgoingCallbacks is awaited for a given
 * session id.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager;

    public interface IDetectionEventCallbackHandler
{
    event EventHandler<InstrumentDetectedEventArgs> InstrumentDetectedEvent;
    event EventHandler<InstrumentDetectErrorEventArgs> DetectErrorEvent;
    event EventHandler<DetectStateChangedEventArgs> DetectStateChangedEvent;

    void DetectError(string sessionId, string errorId, string infoMessage);
    void DetectStateChanged(string sessionId, DetectionState detectState);
    void InstrumentDetected(string sessionId, DetectedInstrumentBase instrument);

    Task ProcessOutgoingCallbacks(string sessionId);        
}
