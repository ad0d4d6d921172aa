/*
 * Common base for the Verifit usage-logging events. It adds a SessionId, set from the constructor,
 * on top of UsageLoggingEventBase, and each derived event supplies its own name and version.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public abstract class VerifitUsageLoggingEventBase : UsageLoggingEventBase
    {
        public VerifitUsageLoggingEventBase(string sessionId)
        {
            this.SessionId = sessionId;
        }

        [DataDictionary(ValidFrom = "21.2", Comment = "this event moved here from module Businesslogic.ClfsManager")]
        public string SessionId { get; set; }
    }
}
