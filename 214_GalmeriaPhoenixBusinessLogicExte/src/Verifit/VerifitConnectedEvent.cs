/*
 * Usage-logging event for a Verifit connection. It records the model, the API version and the
 * connected sides as strings, together with the session id from the base class.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class VerifitConnectedEvent : VerifitUsageLoggingEventBase
    {
        public VerifitConnectedEvent(string sessionId)
            : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "21.2")]
        public string Model { get; set; }

        [DataDictionary(ValidFrom = "21.2", Comment = "this event moved here from module Businesslogic.ClfsManager")]
        public string ApiVersion { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string[] ConnectedSides { get; set; }

        /// <summary>
        /// Unlike the closed and data-collected events, this name keeps the ClfsManager namespace
        /// prefix. Renaming it changes the name under which the event is logged.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Comment = "OBS: new data in element")]
        public override string EventName => "Galmeria.Phoenix.BusinessLogic.ClfsManager.VerifitConnectedEvent";

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new(1, 0, 0, 0);
    }
}
