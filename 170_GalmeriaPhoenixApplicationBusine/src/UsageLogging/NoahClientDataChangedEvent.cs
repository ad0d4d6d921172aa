/*
 * Carries usage-logging flags for changes to a client's age and gender compared with the session.
 * It also records whether an age change moved the patient into a different age category. Like the
 * audiogram event, it only holds flags set by whoever raises it, with metadata attributes on each
 * property. It reports version 1.0, matching its entry in GodzillaEventListProvider.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging
{
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Normal, Service = "Godzilla", ValidFrom = "24.1",
        Purpose = "allows to receive data about changes of a patient age or a patient's gender")]

    public class NoahClientDataChangedEvent : UsageLoggingEventBase
    {
        [DataDictionary(ValidFrom = "24.1", Description = "True if event was received when NOAH event processing was blocked in FSW", Purpose = "allows to receive data about changes of a patient age, a patient's gender while the NOAH event processing is locked")]
        public bool ReceivedWhileEventProcessingLocked { get; set; }

        [DataDictionary(ValidFrom = "24.1", Description = "Whether patient's age in NOAH changed compared to session.", Purpose = "allows to receive information about the age of the patient/client is changed")]
        public bool PatientAgeChanged { get; set; }

        /// <summary>
        /// Described as caused by an age change, so it is read together with PatientAgeChanged,
        /// though nothing in this class ties the two flags to each other.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1", Description = "Whether change of patient age caused a change of patient category (paediatric / adult).")]
        public bool PatientAgeCategoryChanged { get; set; }

        [DataDictionary(ValidFrom = "24.1", Description = "Whether patient's gender  in NOAH changed compared to session.", Purpose = "allows to receive information about the gender of the patient/client is changed")]
        public bool GenderChanged { get; set; }

        /// <summary>
        /// Must be changed together with this type's listed version in GodzillaEventListProvider to
        /// keep the two in step.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1")]
        public override System.Version EventVersion => new System.Version(1, 0);
    }
}
