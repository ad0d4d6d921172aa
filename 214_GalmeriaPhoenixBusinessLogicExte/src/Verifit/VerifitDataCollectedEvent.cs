/*
 * Usage-logging event for collected Verifit data. It carries an array of per-side, per-level
 * logging entries, the left and right delta gain spectra, and the left and right gain matrices as
 * jagged arrays. The session id comes from the base class.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class VerifitDataCollectedEvent : VerifitUsageLoggingEventBase
    {
        public VerifitDataCollectedEvent(string sessionId)
            : base(sessionId)
        {
        }

        /// <summary>
        /// Each entry pairs one side and input level with its spectra, as defined in
        /// VerifitLoggingData.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public VerifitLoggingData[] VerifitLoggingData { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum LeftDeltaGain { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum RightDeltaGain { get; set; }

        /// <summary>
        /// Jagged array: each inner array may have its own length, and any of them may be null.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public double[][] LeftGainStig { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public double[][] RightGainStig { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.UsageLogging.VerifitDataCollectedEvent";

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new(1, 0, 0, 0);
    }
}
