using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging
{
    /// <summary>
    /// AutoFitClosedEvent
    /// </summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class AutoFitClosedEvent : AutoFitUsageLoggingEventBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AutoFitClosedEvent(string sessionId): base(sessionId) { }

        /// <summary>
        /// Indicates whether left side was applied
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public bool IsLeftSideApplied { get; set; }

        /// <summary>
        /// Indicates whether right side was applied
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public bool IsRightSideApplied { get; set; }

        /// <summary>
        /// Indicates whether left manual trimming is done.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public bool IsLeftManualTrimmingDone { get; set; }

        /// <summary>
        /// Indicates whether Right manual trimming is done.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public bool IsRightManualTrimmingDone { get; set; }

        /// <summary>
        /// Event version
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);

        /// <summary>
        /// Event name
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.UsageLogging.AutoFitClosedEvent";
    }
}
