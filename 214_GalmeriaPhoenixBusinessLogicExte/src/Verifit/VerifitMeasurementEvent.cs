/*
 * Usage-logging event for a Verifit measurement. It records the adjustment type, the mode, and the
 * input levels and sides involved as strings, together with the session id from the base class.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class VerifitMeasurementEvent : VerifitUsageLoggingEventBase
    {
        public VerifitMeasurementEvent(string sessionId)
            : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "21.2", Comment = "this event moved here from module Businesslogic.ClfsManager")]
        public string AdjustmentType { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string Mode { get; set; }

        /// <summary>
        /// Input levels and sides are separate arrays; nothing here ties an entry in one to an
        /// entry in the other.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public string[] InputLevels { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string[] Sides { get; set; }

        /// <summary>
        /// Like the connected event, this name keeps the ClfsManager prefix rather than the
        /// UsageLogging one.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Comment = "OBS: new data in element")]
        public override string EventName => "Galmeria.Phoenix.BusinessLogic.ClfsManager.VerifitMeasurementEvent";

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new(1, 0, 0, 0);
    }
}
