using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>Represents a possibly failed Firmware package programming for DemoFlex HIs.</summary>
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public class DemoFlexFirmwarePackageProgrammingFailedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DemoFlexFirmwarePackageProgrammingFailedEvent" /> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="upgradeError">Failure description with failure step and HI and sides to be upgraded.</param>
        public DemoFlexFirmwarePackageProgrammingFailedEvent(string sessionId, UpgradeError upgradeError) : base(sessionId)
        {
            // Error has a public setter, so the logged failure can be replaced after the event is
            // built. This differs from the get-only properties of most other events.
            Error = upgradeError;
        }

        /// <summary>
        /// Gets or sets the failure description with failure step and HI and sides to be upgraded.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1")]
        public UpgradeError Error { get; set; }

        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
