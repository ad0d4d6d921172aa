using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>Represents a successfully finished Firmware upgrade when a firmware version mismatch was found.</summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class DemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent" /> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="areDemoFlexInstruments">States if the instruments are DemoFlex instruments.</param>
        /// <param name="internalInstrumentModels">Internal models name of instruments.</param>
        /// <param name="firmwareVersions">Firmware versions of instrument(s) before and after the upgrade.</param>
        public DemoFlexFirmwareVersionMismatchFirmwareUpgradedEvent(string sessionId, Sideable<bool> areDemoFlexInstruments, Sideable<string> internalInstrumentModels, Sideable<(string, string)> firmwareVersions) : base(sessionId)
        {
            // The flag and model containers are stored unchanged. Only the firmware pair is
            // reshaped below.
            AreDemoFlexInstruments = areDemoFlexInstruments;
            InternalInstrumentModels = internalInstrumentModels;
            // The before/after tuple is split into two Sideable<string> projections, so the before
            // and after versions each log as their own field. For example, a left-side pair
            // ("a","b") produces "a" in FirmwareVersionsBeforeUpgrade and "b" in
            // FirmwareVersionsAfterUpgrade.
            FirmwareVersionsBeforeUpgrade = firmwareVersions.Select(fwVersion => fwVersion.Item1);
            // Item2 is always the post-upgrade version. Callers must order each tuple as (before,
            // after), or the two properties come out swapped.
            FirmwareVersionsAfterUpgrade = firmwareVersions.Select(fwVersion => fwVersion.Item2);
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
        /// Firmware versions of the instruments before the upgrade
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public Sideable<string> FirmwareVersionsBeforeUpgrade { get; }

        /// <summary>
        /// Firmware versions of the instruments after the upgrade
        /// </summary>
        [DataDictionary(ValidFrom = "24.2")]
        public Sideable<string> FirmwareVersionsAfterUpgrade { get; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
