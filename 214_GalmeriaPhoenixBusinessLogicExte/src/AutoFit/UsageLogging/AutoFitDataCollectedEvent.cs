using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging
{
    /// <summary>
    /// AutoFitDataCollectedEvent
    /// </summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class AutoFitDataCollectedEvent : AutoFitUsageLoggingEventBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AutoFitDataCollectedEvent(string sessionId): base(sessionId) { }

        /// <summary>
        /// AutoFit dataset
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public AutoFitLoggingData[] AutoFitLoggingData { get; set; }

        /// <summary>
        /// Gain difference spectrum
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum LeftDeltaGain { get; set; }

        /// <summary>
        /// Gain difference spectrum
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum RightDeltaGain { get; set; }

        /// <summary>
        /// Left gain STIG spectrum
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public double[/*Speech Type*/][/*Level*/] LeftGainStig { get; set; }

        /// <summary>
        /// Right gain STIG spectrum
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public double[/*Speech Type*/][/*Level*/] RightGainStig { get; set; }

        /// <summary>
        /// Event version
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);

        /// <summary>
        /// Event name
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.UsageLogging.AutoFitDataCollectedEvent";
    }
}
