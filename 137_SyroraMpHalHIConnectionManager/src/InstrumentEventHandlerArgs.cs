/*
 * Session-scoped event arguments for detection: a detect error with id and message, a detect state
 * change, and a detected instrument. Unlike the argument types in InterfaceEventArgs.cs, these
 * expose public mutable fields, so one handler can overwrite values that later handlers of the
 * same event see.
 */
using System;
namespace Syrora.MpHal.HIConnectionManager
{
    public class SessionEventArgs : EventArgs
    {
        public String SessionId;
        /// <summary>
        /// Protected, so only subclasses construct it; the session id is stored without a null
        /// check.
        /// </summary>
        protected SessionEventArgs(String sessionId )
        {
            SessionId = sessionId;
        }
    }

    public class InstrumentDetectErrorEventArgs : SessionEventArgs
    {
        public String ErrorId;
        public String InfoMessage;

        public InstrumentDetectErrorEventArgs(string sessionId, String errorId, string infoMessage)
            :base (sessionId)
        {
            ErrorId = errorId;
            InfoMessage = infoMessage;
        }
    }

    public class DetectStateChangedEventArgs : SessionEventArgs
    {
        public DetectionState DetectState;

        public DetectStateChangedEventArgs(string sessionId, DetectionState detectState)
            :base (sessionId)
        {
            DetectState = detectState;
        }
    }

    public class InstrumentDetectedEventArgs : SessionEventArgs
    {
        public DetectedInstrumentBase Instrument;

        public InstrumentDetectedEventArgs(string sessionId, DetectedInstrumentBase instrument)
            :base (sessionId)
        {
            Instrument = instrument;
        }
    }
}
