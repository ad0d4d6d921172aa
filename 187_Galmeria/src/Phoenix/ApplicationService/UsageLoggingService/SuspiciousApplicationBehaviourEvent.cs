using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [DataDictionary(Description = "Event raised when application behaviour looks suspicious and should be investigated.", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    [AutoListedUsageLoggingEventAttribute]
    public class SuspiciousApplicationBehaviourEvent : UsageLoggingEventBase
    {
        public SuspiciousApplicationBehaviourEvent(SuspiciousApplicationBehaviourCategory category, SuspiciousApplicationBehaviourUseCase useCase, IEnumerable<string> breadcrumbs)
        {
            Category = category;
            UseCase = useCase;
            // ToList enumerates the sequence once into a new list, so later changes to the
            // caller's source don't reach the event; a null sequence throws.
            BreadCrumbs = breadcrumbs.ToList();
        }

        [DataDictionary(ValidFrom = "24.1", Description = "High level category of suspicious application behaviour.")]
        public SuspiciousApplicationBehaviourCategory Category { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "High level category of suspicious application behaviour.")]
        public SuspiciousApplicationBehaviourUseCase UseCase { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Additional information and context.")]
        public List<string> BreadCrumbs { get; }

        [DataDictionary(ValidFrom = "24.1")]
        public override Version EventVersion => new(1, 0, 0, 0);
    }
}
