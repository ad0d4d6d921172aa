/*
 * Usage logging event for a core dump flow that ends without an exception. It records session and
 * side through the base class, plus the end cause, the number of dumps sent and optional free-text
 * details. Callers may pass the cause by an alias name, but only the shared numeric value is
 * stored.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents
{
    /// <summary>
    /// To be consumed by Godzilla only, do not send to cloud database/influx/prometheus.
    /// </summary>
    [DataDictionary(DataSensitivity = Sensitivity.OperationData,
        Type = "Event",
        Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public sealed class CoreDumpFlowEndedWithoutExceptionEvent : CoreDumpFlowEventBase
    {
        /// <summary>
        /// Neither argument is checked: details default to null, and a negative count is stored as
        /// given.
        /// </summary>
        public CoreDumpFlowEndedWithoutExceptionEvent(
            string sessionId,
            StrictSide side,
            CoreDumpFlowEndCause coreDumpFlowEndCause, 
            int numberOfCoreDumpsSent,
            string coreDumpFlowEndCauseDetails = null
        ) : base(sessionId, side)
        {
            CoreDumpFlowEndCause = coreDumpFlowEndCause;
            NumberOfCoreDumpsSent = numberOfCoreDumpsSent;
            CoreDumpFlowEndCauseDetails = coreDumpFlowEndCauseDetails;
        }

        /// <summary>
        /// Because only the numeric value is kept, an alias such as CoreDumpDataLoggedOnCloud
        /// cannot be told apart from CoreDumpsWereSuccessfullySent.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        public CoreDumpFlowEndCause CoreDumpFlowEndCause { get; }
        
        [DataDictionary(ValidFrom = "20.2")]
        public int NumberOfCoreDumpsSent { get; }
        
        [DataDictionary(ValidFrom = "20.2")]
        public string CoreDumpFlowEndCauseDetails { get; }

        [DataDictionary(ValidFrom = "20.2",
            Description = "Event version")]
        public override Version EventVersion =>
            new Version(1, 0, 0);

        /// <summary>
        /// NumberOfCoreDumpsSent is left out of this text, and null details print as nothing after
        /// Details=.
        /// </summary>
        public override string ToString()
        {
            return $"The flow has ended. SessionId={SessionId}, Side={Side}, Cause={CoreDumpFlowEndCause}, Details={CoreDumpFlowEndCauseDetails}";
        }
    }
}
