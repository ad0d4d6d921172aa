using System;
using System.ComponentModel;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// Usage counter event used on the language change for Spoken Notification.
    /// </summary>
    [DataDictionary(Description = "Upload usage counter data to Godzilla", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.NonSensitive)]
    [AutoListedUsageLoggingEvent]
    public class SpokenNotificationLanguageChangeEvent : UsageLoggingEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpokenNotificationLanguageChangeEvent"/> class.
        /// </summary>
        /// <param name = "selectedLanguage"> Selected Language.</param>
        /// <param name = "side"> Side of the ear.</param>
        public SpokenNotificationLanguageChangeEvent(string selectedLanguage, string side)
        {
            // Both values are kept as given, with no validation, so null or empty strings reach
            // the usage log unchanged.
            SelectedLanguage = selectedLanguage;
            Side = side;
        }

        /// <summary>
        /// Gets the selected language.
        /// </summary>
        [DataDictionary(ValidFrom = "23.1")]
        public string SelectedLanguage { get; }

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
