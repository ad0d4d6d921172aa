/*
 * Usage logging event raised when a core dump flow ends on an exception. It records the session id
 * and side through the base class, plus a string naming the exception type, and formats them into
 * one readable line.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using System.ComponentModel;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents
{
    /// <summary>
    /// To be consumed via godzilla only, do not send to cloud database/influx/prometheus.
    /// </summary>
    [DataDictionary(DataSensitivity = Sensitivity.OperationData,
        Type = "Event",
        Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public sealed class CoreDumpFlowEndedWithExceptionEvent : CoreDumpFlowEventBase
    {
        public CoreDumpFlowEndedWithExceptionEvent(
            string sessionId,
            StrictSide side,
            string exceptionType
        ) : base(sessionId, side)
        {
            // The base class stores session id unchecked, but a null exception type throws
            // ArgumentNullException here.
            ExceptionType = exceptionType ?? throw new ArgumentNullException(nameof(exceptionType));
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string ExceptionType { get; }

        /// <summary>
        /// Version 1.0.0 matches this type's entry in GodzillaEventListProvider, so changing one
        /// without the other leaves them out of step.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2",
            Description = "Event version")]
        public override Version EventVersion =>
            new Version(1, 0, 0);

        /// <summary>
        /// Builds one line from session, side and exception type, where Side prints through its own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            return $"The flow has ended with an exception. SessionId={SessionId}, Side={Side}, Exception.Type={ExceptionType}";
        }
    }
}
