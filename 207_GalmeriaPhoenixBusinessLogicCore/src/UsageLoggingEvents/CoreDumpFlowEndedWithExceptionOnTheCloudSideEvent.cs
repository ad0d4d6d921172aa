/*
 * Usage logging event for a core dump flow that ended because the cloud service answered with an
 * error. It keeps session and side through the base class, plus the HTTP status code, and renders
 * them as text.
 */
using System;
using System.Net;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents
{
    /// <summary>
    /// To be consumed by Godzilla only, do not send to cloud database/influx/prometheus.
    /// </summary>
    [DataDictionary(Description = "Upload usage counter data to Godzilla",
        Type = "Event",
        Service = "Godzilla",
        DataSensitivity = Sensitivity.OperationData)]
    [AutoListedUsageLoggingEvent]
    public sealed class CoreDumpFlowEndedWithExceptionOnTheCloudSideEvent : CoreDumpFlowEventBase
    {
        public CoreDumpFlowEndedWithExceptionOnTheCloudSideEvent(
            string sessionId,
            StrictSide side,
            HttpStatusCode statusCode
        ) : base(sessionId, side)
        {
            // HttpStatusCode is a value type, so no null check applies, and any integer cast to it
            // is accepted.
            StatusCode = statusCode;
        }

        [DataDictionary(ValidFrom = "23.1")]
        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Version 1.0.0 matches this type's entry in GodzillaEventListProvider, so the two must
        /// change together.
        /// </summary>
        [DataDictionary(ValidFrom = "23.1",
            Description = "Event version")]
        public override Version EventVersion =>
            new Version(1, 0, 0);

        /// <inheritdoc />
        public override string ToString()
        {
            // A named code prints by name, for example NotFound for 404. A code with no member,
            // such as 499, prints as the number.
            return $"The cloud service response indicates an error. SessionId={SessionId}, Side={Side}, StatusCode={StatusCode}";
        }
    }
}
