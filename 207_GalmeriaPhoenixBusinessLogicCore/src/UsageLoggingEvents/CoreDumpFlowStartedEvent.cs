using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents
{
    /// <summary>
    /// The loggable event info for a core dump flow started event.
    /// </summary>
    [DataDictionary(Description = "Upload usage counter data to Godzilla", 
        Type = "Event", 
        Service = "Godzilla", 
        DataSensitivity = Sensitivity.NoPersonalData)]
    
    [AutoListedUsageLoggingEvent]
    public sealed class CoreDumpFlowStartedEvent : CoreDumpFlowEventBase
    {
        /// <summary>
        /// Creates a new event
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="side">The side.</param>
        public CoreDumpFlowStartedEvent(string sessionId, StrictSide side) : base(sessionId, side)
        {
        }

        /// <inheritdoc cref="IUsageLoggingEvent.EventVersion"/>
        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion
        {
            get
            {
                // Every instance reports the same version, 1.0.0; the DataDictionary attribute
                // above records this property as valid from 20.2.
                return new Version(1, 0, 0);
            }
        }

        public override string ToString()
        {
            // SessionId and Side come from the base class; a null SessionId prints nothing after
            // its equals sign, and Side prints through StrictSide's own ToString.
            return $"The flow has started. SessionId={SessionId}, Side={Side}";
        }
    }
}
