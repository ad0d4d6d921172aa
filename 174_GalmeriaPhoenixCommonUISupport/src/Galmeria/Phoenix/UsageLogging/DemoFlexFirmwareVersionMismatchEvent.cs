using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>Represents a found firmware version mismatch.</summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class DemoFlexFirmwareVersionMismatchEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoFlexFirmwareVersionMismatchEvent" /> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="areDemoFlexInstruments">States if the instruments are DemoFlex instruments.</param>
        /// <param name="internalInstrumentModels">Internal models name of instruments.</param>
        /// <param name="firmwareVersions">Firmware versions of the detected instrument(s).</param>
        public DemoFlexFirmwareVersionMismatchEvent(string sessionId, Sideable<bool> areDemoFlexInstruments, Sideable<string> internalInstrumentModels, Sideable<string> firmwareVersions) : base(sessionId)
        {
            // The three Sideable values are stored as separate per-side containers. Readers
            // therefore line up the flag, the model and the firmware for each side by using the
            // same side key in all three.
            AreDemoFlexInstruments = areDemoFlexInstruments;
            InternalInstrumentModels = internalInstrumentModels;
            FirmwareVersions = firmwareVersions;
        }

        /// <summary>
        /// States of the detected instruments are DemoFlex instruments
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public Sideable<bool> AreDemoFlexInstruments { get; }

        /// <summary>
        /// Internal model names of the detected instruments
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public Sideable<string> InternalInstrumentModels { get; }

        /// <summary>
        /// Firmware versions of the detected instruments
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public Sideable<string> FirmwareVersions { get; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
