using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging
{
    /// <summary>
    /// AutoFitMeasurementEvent
    /// </summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class AutoFitMeasurementEvent : AutoFitUsageLoggingEventBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AutoFitMeasurementEvent(string sessionId): base(sessionId) { }

        /// <summary>
        /// Choice of the measurement type
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public string MeasurementType { get; set; }

        /// <summary>
        /// Choice of the adjustment type
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public string AdjustmentType { get; set; }

        /// <summary>
        /// Sides on which measurement has been done
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public string[] Sides { get; set; }

        /// <summary>
        /// Input levels at which measurement is done
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public string[] InputLevels { get; set; }

        /// <summary>
        /// Event version
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);

        /// <summary>
        /// Event name
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.BusinessLogic.AutoFitManager.UsageLogging.AutoFitMeasurementEvent";
    }
}
