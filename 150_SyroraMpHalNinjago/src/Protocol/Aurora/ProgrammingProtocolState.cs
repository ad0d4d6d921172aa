/*
 * Keeps failure bookkeeping for each of the 16 mailbox sequence IDs and hands out free sequence
 * IDs. Each slot counts timeouts and failed checks and remembers when each count first left zero.
 * Callers can therefore both count failures and check how long a slot has been failing.
 * PostSequences lists the Post sequences in use, and NextSequenceId picks the lowest ID none of
 * them holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    internal class ProgrammingProtocolState : IProgrammingProtocolState
    {
        // Aurora protocol have 16 sequences in mailbox
        private const int MailboxSize = 16;

        /// <summary>
        /// Filled for IDs 0 to 15 by the constructor; any other ID throws KeyNotFoundException in
        /// the methods below.
        /// </summary>
        private readonly IDictionary<int, ResponseStatus> responseStatus = new Dictionary<int, ResponseStatus>();

        public ProgrammingProtocolState()
        {
            for (int i = 0; i < MailboxSize; i++)
            {
                responseStatus[i] = new ResponseStatus(i);
            }
        }

        public IList<IOperationSequence> PostSequences { get; } = new List<IOperationSequence>();

        public ICheckOperationAurora CheckApplicationStatus { get; set; }

        public bool StopExecution { get; set; }

        /// <summary>
        /// Returns the new count; going from zero to one also stamps the time of the first timeout
        /// through the setter.
        /// </summary>
        public int IncreaseSequenceTimeoutCount(int sequenceId)
        {
            ResponseStatus response = responseStatus[sequenceId];
            int count = response.TimeoutCount + 1;
            response.TimeoutCount = count;
            return count;
        }

        public int IncreaseFailedCheckCount(int sequenceId)
        {
            ResponseStatus response = responseStatus[sequenceId];
            int count = response.FailedCheckCount + 1;
            response.FailedCheckCount = count;
            return count;
        }

        public int GetFailedCheckCount(int responseId)
        {
            return responseStatus[responseId].FailedCheckCount;
        }

        public bool MaxSequenceTimeoutTimeExceeded(int sequenceId, TimeSpan maxWaitTime)
        {
            return responseStatus[sequenceId].MaxTimeoutTimeExceeded(maxWaitTime);
        }

        public bool MaxFailedCheckTimeExceeded(int sequenceId, TimeSpan maxWaitTime)
        {
            return responseStatus[sequenceId].MaxFailedCheckTimeExceeded(maxWaitTime);
        }

        /// <summary>
        /// Zeroing the count makes the next increment start a new time window.
        /// </summary>
        public void ClearTimeoutCount(int sequenceId)
        {
            responseStatus[sequenceId].TimeoutCount = 0;
        }

        public void ClearFailedCheckCount(int sequenceId)
        {
            responseStatus[sequenceId].FailedCheckCount = 0;
        }

        /// <summary>
        /// Lowest ID from 0 to 15 not held by any entry in PostSequences, or null when all 16 are
        /// taken; e.g. with IDs 0, 1 and 3 in use it returns 2.
        /// </summary>
        public int? NextSequenceId
        {
            get
            {
                HashSet<int> sequenceIds = new HashSet<int>(PostSequences.Select((s) => s.Id));
                for (int i = 0; i < MailboxSize; i++)
                {
                    if (sequenceIds.Add(i))
                    {
                        return i;
                    }
                }
                return null;
            }
        }

        private class ResponseStatus
        {
            private DateTime firstTimeout;
            private DateTime firstFailedCheckCommand;
            private int timeoutCount;
            private int failedCheckCommandCount;

            private readonly int id;

            public int TimeoutCount
            {
                get
                {
                    return timeoutCount;
                }

                // The time is stamped whenever the old count is zero, whatever the new value. A
                // window therefore starts at the first failure and lasts until the count is
                // cleared.
                set
                {
                    if (timeoutCount == 0)
                    {
                        firstTimeout = DateTime.Now;
                    }
                    timeoutCount = value;
                }
            }

            public int FailedCheckCount
            {
                get
                {
                    return failedCheckCommandCount;
                }

                set
                {
                    if (failedCheckCommandCount == 0)
                    {
                        firstFailedCheckCommand = DateTime.Now;
                    }
                    failedCheckCommandCount = value;
                }
            }

            public ResponseStatus(int sequenceId)
            {
                id = sequenceId;
            }

            /// <summary>
            /// False while no timeout has been counted. Otherwise true once the time since the
            /// first timeout is strictly longer than maxWaitTime, measured with local DateTime.Now.
            /// </summary>
            public bool MaxTimeoutTimeExceeded(TimeSpan maxWaitTime)
            {
                if (timeoutCount == 0)
                {
                    return false;
                }

                TimeSpan delta = DateTime.Now - firstTimeout;
                return delta > maxWaitTime;
            }

            public bool MaxFailedCheckTimeExceeded(TimeSpan maxWaitTime)
            {
                if (failedCheckCommandCount == 0)
                {
                    return false;
                }

                TimeSpan delta = DateTime.Now - firstFailedCheckCommand;
                return delta > maxWaitTime;
            }

            public override string ToString()
            {
                return "Id: " + id + ", timeouts: " + timeoutCount + ", failed checks: " + failedCheckCommandCount;
            }
        }
    }
}
