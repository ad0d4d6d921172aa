/*
 * Declares per-sequence bookkeeping. Timeout and failed-check counters are keyed by sequence or
 * response id, there are elapsed-time tests, and matching Clear methods reset each counter.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    ///  Shared state class for ProgrammingProtocol and RequestScheduler
    /// </summary>
    internal interface IProgrammingProtocolState
    {
        int? NextSequenceId { get; }
        IList<IOperationSequence> PostSequences { get; }
        ICheckOperationAurora CheckApplicationStatus { get; set; }
        bool StopExecution { get; set; }

        int IncreaseSequenceTimeoutCount(int responseId);
        int IncreaseFailedCheckCount(int responseId);
        int GetFailedCheckCount(int responseId);
        /// <summary>
        /// Both elapsed-time checks take the wait limit as an argument on each call instead of
        /// reading a stored limit.
        /// </summary>
        bool MaxSequenceTimeoutTimeExceeded(int sequenceId, TimeSpan maxWaitTime);
        bool MaxFailedCheckTimeExceeded(int sequenceId, TimeSpan maxWaitTime);
        void ClearTimeoutCount(int sequenceId);
        void ClearFailedCheckCount(int sequenceId);
    }
}
