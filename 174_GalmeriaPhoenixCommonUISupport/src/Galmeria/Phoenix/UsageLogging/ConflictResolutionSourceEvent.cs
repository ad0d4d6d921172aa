using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>Represents a which settings are used in conflict situation.</summary>
    [DataDictionary(
        Type = "Event",
        DataSensitivity = Sensitivity.Restricted,
        Service = "Godzilla",
        Purpose = "Allows to receive data about which settings user selected when when resolving conflict, and if HI is DemoFlex")
    ]
    [AutoListedUsageLoggingEvent]
    public class ConflictResolutionSourceEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The selected settings source and the DemoFlex flag are recorded together, so each
        /// conflict resolution yields one event. IsDemoFlex is meant to be true when any of the
        /// resolved instruments is DemoFlex.
        /// </summary>
        public ConflictResolutionSourceEvent(string sessionId, SettingSelection settingsSource, bool isDemoFlex) : base(sessionId)
        {
            SettingsSource = settingsSource;
            IsDemoFlex = isDemoFlex;
        }

        /// <summary>
        /// Source of the settings which were selected by the user to resolve the conflict
        /// </summary>
        [DataDictionary(ValidFrom = "24.1", Purpose = "Allows to receive data which settings has been selected")]
        public SettingSelection SettingsSource { get; }

        /// <summary>
        /// Flag to mark if any of the resolved hi is DemoFlex
        /// </summary>
        [DataDictionary(ValidFrom = "24.1", Purpose = "Allows to receive data if HI is DemoFlex")]
        public bool IsDemoFlex { get; }


        /// <summary>Gets the version of the event.</summary>
        /// <value>The event version.</value>
        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
