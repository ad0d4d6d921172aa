/*
 * Records a change in the connected HI sides, holding the new status of the left and of the right
 * instrument. The using alias binds InstrumentStatus to the type in this namespace, so a type with
 * the same name in another imported namespace cannot be picked instead.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;
using InstrumentStatus = Galmeria.Phoenix.UsageLogging.InstrumentStatus;

namespace Galmeria.Phoenix.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla", Purpose = "Log when connected HI sides are changed")]
    public class HiConnectedSidesChangedEvent : UsageLoggingSessionEventBase
    {
        public HiConnectedSidesChangedEvent(string sessionId, InstrumentStatus leftInstrumentStatus, InstrumentStatus rightInstrumentStatus) : base(sessionId)
        {
            // Both statuses are stored as given, with no comparison to any earlier status.
            LeftInstrumentStatus = leftInstrumentStatus;
            RightInstrumentStatus = rightInstrumentStatus;
        }
        
        [DataDictionary(Description = "New status of the left HI", ValidFrom = "24.1")]
        public InstrumentStatus LeftInstrumentStatus { get; }
        
        [DataDictionary(Description = "New status of the right HI", ValidFrom = "24.1")]
        public InstrumentStatus RightInstrumentStatus { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
