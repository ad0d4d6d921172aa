/*
 * Describes a usage-logging event, bound to one session, that reports a Verifit setup change as
 * two string properties, a setting and its value, together with a fixed event name and version.
 */
using System;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.NonPersonal, Service = "Godzilla")]
    [Galmeria.Phoenix.ApplicationService.UsageLoggingService.AutoListedUsageLoggingEventAttribute]
    public class VerifitSetupChangedEvent : Galmeria.Phoenix.UsageLogging.UsageLoggingSessionEventBase
    {
        public VerifitSetupChangedEvent(string sessionId) : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string Setting { get; set; }

        [DataDictionary(ValidFrom = "20.2")]
        public string Value { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName
        {
            // The name is a literal rather than being taken from the type, so renaming or moving
            // the class leaves logged names unchanged.
            get { return "Galmeria.Phoenix.CommonUI.Support.UsageLogging.VerifitSetupChangedEvent"; }
        }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion
        {
            get { return new Version(1, 0, 0, 0); }
        }
    }
}
