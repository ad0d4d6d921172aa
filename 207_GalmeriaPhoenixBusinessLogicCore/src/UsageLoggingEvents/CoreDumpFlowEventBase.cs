/*
 * Common base for the core dump flow usage events, holding the session id and instrument side that
 * every subclass reports.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents
{
    [DataDictionary(DataSensitivity = Sensitivity.OperationData,
        Type = "Event",
        Service = "Godzilla")]
    public abstract class CoreDumpFlowEventBase : UsageLoggingEventBase
    {
        /// <summary>
        /// Neither value is validated, so a null session id is stored and prints as empty in the
        /// subclasses' ToString text.
        /// </summary>
        protected CoreDumpFlowEventBase(
            string sessionId,
            StrictSide side)
        {
            SessionId = sessionId;
            Side = side;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public StrictSide Side { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string SessionId { get; }
    }
}
