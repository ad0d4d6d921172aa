/*
 * Records that the input tone was changed, naming the newly chosen tone.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class InputToneChangedEvent : UsageLoggingSessionEventBase
    {
        public InputToneChangedEvent(string sessionId, string inputToneName) : base(sessionId)
        {
            // The name is stored as passed, with no check and no comparison against the previous
            // tone.
            InputToneName = inputToneName;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string InputToneName { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
