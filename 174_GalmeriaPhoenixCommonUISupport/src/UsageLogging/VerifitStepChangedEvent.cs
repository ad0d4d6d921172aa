/*
 * Reuses the auto-fit step-change event for Verifit, changing only the reported event name and
 * version while inheriting everything else, including its session binding.
 */
using System;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.NonPersonal, Service = "Godzilla")]
    [Galmeria.Phoenix.ApplicationService.UsageLoggingService.AutoListedUsageLoggingEventAttribute]
    public class VerifitStepChangedEvent : AutoFitStepChangedEvent
    {
        public VerifitStepChangedEvent(string sessionId) : base(sessionId)
        {
        }

        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName
        {
            // The literal is independent of the class's own namespace, so logged events keep this
            // name if the type moves.
            get { return "Galmeria.Phoenix.UsageLogging.VerifitStepChangedEvent"; }
        }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion
        {
            get { return new Version(1, 0, 0, 0); }
        }
    }
}
