using System;
using System.ComponentModel;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// Usage counter event used on the offset level change for Spoken Notification.
    /// </summary>
    [DataDictionary(Description = "Upload usage counter data to Godzilla", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.NonSensitive)]
    [AutoListedUsageLoggingEvent]
    public class SpokenNotificationOffsetLevelChangeEvent : UsageLoggingEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpokenNotificationOffsetLevelChangeEvent"/> class.
        /// </summary>
        /// <param name = "selectedOffsetLevel"> Selected offset level.</param>
        /// <param name = "side"> Side of the ear.</param>
        public SpokenNotificationOffsetLevelChangeEvent(string selectedOffsetLevel, string side)
        {
            // The level is recorded as a string as given, with no range check or numeric
            // conversion.
            SelectedOffsetLevel = selectedOffsetLevel;
            Side = side;
        }

        /// <summary>
        /// Gets the selected level.
        /// </summary>
        [DataDictionary(ValidFrom = "23.1")]
        public string SelectedOffsetLevel { get; }

        /// <summary>
        /// Gets the side of the ear.
        /// </summary>
        [DataDictionary(ValidFrom = "23.1")]
        public string Side { get; }

        /// <summary>
        /// Get the version of this event.
        /// </summary>
        [DataDictionary(ValidFrom = "23.1", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
