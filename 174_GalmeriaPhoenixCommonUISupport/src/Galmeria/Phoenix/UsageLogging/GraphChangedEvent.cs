/*
 * Records a change of graph, naming the new graph type as a plain string supplied by the caller.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class GraphChangedEvent : UsageLoggingSessionEventBase
    {
        public GraphChangedEvent(string sessionId, string graphType) : base(sessionId)
        {
            // Nothing limits the value to a known set of graph types, so any string is stored.
            GraphType = graphType;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string GraphType { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
