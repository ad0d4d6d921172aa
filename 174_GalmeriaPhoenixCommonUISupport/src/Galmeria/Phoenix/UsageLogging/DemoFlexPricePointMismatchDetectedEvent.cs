/*
 * Records a usage event for a session in which a price-point mismatch involving demo flex
 * instruments was found, holding a left and right value for the instrument models and for the demo
 * flex flag. Unlike most events in this folder, the class is marked with Restricted data
 * sensitivity rather than None.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    public sealed class DemoFlexPricePointMismatchDetectedEvent : UsageLoggingSessionEventBase
    {
        public DemoFlexPricePointMismatchDetectedEvent(
            string sessionId,
            Sideable<string> internalInstrumentModels,
            Sideable<bool> areDemoFlexInstruments) : base(sessionId)
        {
            // Both per-side values are stored exactly as passed, with no checking.
            this.InternalInstrumentModels = internalInstrumentModels;
            this.AreDemoFlexInstruments = areDemoFlexInstruments;
        }


        [DataDictionary(ValidFrom = "24.1")]
        public Sideable<string> InternalInstrumentModels { get; }

        [DataDictionary(ValidFrom = "24.1")]
        public Sideable<bool> AreDemoFlexInstruments { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
