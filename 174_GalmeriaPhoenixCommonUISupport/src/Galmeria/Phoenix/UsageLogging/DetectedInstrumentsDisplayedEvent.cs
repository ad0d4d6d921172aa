/*
 * Records how many detected instruments were shown in a view, together with what was selected on
 * the left and on the right side. All of these values are fixed when the event is built.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class DetectedInstrumentsDisplayedEvent : UsageLoggingSessionEventBase
    {
        public DetectedInstrumentsDisplayedEvent(string sessionId, int instrumentsCount, string view, string leftSelected, string rightSelected) : base(sessionId)
        {
            // All four values are stored unchanged, and the count is not checked against the
            // selections, so a count of 0 with non-null selections is kept as given.
            this.InstrumentsCount = instrumentsCount;
            this.View = view;
            this.LeftSelected = leftSelected;
            this.RightSelected = rightSelected;
        }

        [DataDictionary(ValidFrom = "21.2")]
        public int InstrumentsCount { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public string View { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public string LeftSelected { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public string RightSelected { get; }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
