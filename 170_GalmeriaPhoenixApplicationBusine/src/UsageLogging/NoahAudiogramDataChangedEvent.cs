/*
 * Carries three yes/no facts about an incoming audiogram for usage logging, with metadata
 * attributes describing each property. The class only holds values and sets none of them itself.
 * Its EventVersion of 1.0 matches the version listed for this type by GodzillaEventListProvider.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla", ValidFrom = "24.1",
        Purpose = "allows to receive data about changes of an audiogram")]
    public class NoahAudiogramDataChangedEvent : UsageLoggingEventBase
    {
        [DataDictionary(ValidFrom = "24.1", Description = "True if event was received when NOAH event processing was blocked in FSW", Purpose = "allows to receive data about changes of an audiogram while the NOAH event processing is locked")]
        public bool ReceivedWhileEventProcessingLocked { get; set; }

        [DataDictionary(ValidFrom = "24.1", Description = "Whether ACT value is different than the one in session.", Purpose = "allows to receive data about changes of an audiogram act")]
        public bool ActChanged { get; set; }

        [DataDictionary(ValidFrom = "24.1", Description = "Whether new NOAH audiogram is different than the one in session.", Purpose = "allows to receive data about changes of an audiogram")]
        public bool IsNewAudiogramDifferentThanInSession { get; set; }

        /// <summary>
        /// Changing this without changing the listed version in GodzillaEventListProvider leaves
        /// the two out of step.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1")]
        public override System.Version EventVersion => new System.Version(1, 0);
    }
}
