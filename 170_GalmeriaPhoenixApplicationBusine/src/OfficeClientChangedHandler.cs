/*
 * Reacts to InternalOfficeClientChangedEvent, which it receives on a background thread for the
 * current fitting session. Both the pre-lock hook and ProcessEvent first pass through
 * ShouldProcessEvent. The pre-lock hook only asks the client helper which profile parts changed
 * and records usage telemetry about them. ProcessEvent updates the stored personal profile under a
 * lock and then republishes the change as a public OfficeClientChangedEvent. Initialize must run
 * first, because both paths read the fitting context through the delegate it stores.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers;
using Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.Application.BusinessTierFacade;

[Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
[Export(typeof(ILockableOfficeHandler), IsSingleton = true)]
internal class OfficeClientChangedHandler : NoahEventHandlerBase<InternalOfficeClientChangedEvent>, IBusinessLogicEventHandler
{
    /// <summary>
    /// 18 years times 12 months gives 216.
    /// </summary>
    private const int AdultAgeInMonths = 216;
    private readonly Lazy<IClientHelper> clientHelper;
    private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;
    private readonly IEventAggregator eventAggregator;
    private readonly IConditionCatalog conditionCatalog;
    /// <summary>
    /// Keeps profile updates and their follow-up publishes from interleaving when background events
    /// overlap.
    /// </summary>
    private readonly object lockObject = new object();

    /// <summary>
    /// Holds null until Initialize runs, and invoking it while null throws a
    /// NullReferenceException.
    /// </summary>
    private Func<FittingContext> CurrentContext { get; set; }
    public override LockableOfficePriority LockableOfficePriority => LockableOfficePriority.Higher;

    protected override NoahEventType EventType => NoahEventType.OfficeClientChanged;

    [ImportingConstructor]
    public OfficeClientChangedHandler(Lazy<IConditionCatalog> conditionCatalog, Lazy<IEventAggregator> eventAggregator, Lazy<IClientHelper> clientHelper, Lazy<IApplicationUsageLogging> applicationUsageLogging, [Instance(IsOptional = true)] ILogging<NoahSwitchPatientCompletedHandler> logger = null)
      : base(logger)
    {
        this.clientHelper = clientHelper;
        this.applicationUsageLogging = applicationUsageLogging;
        this.conditionCatalog = conditionCatalog.Value;
        this.eventAggregator = eventAggregator.Value;
    }

    public void Initialize(Func<FittingContext> fittingContext)
    {
        CurrentContext = fittingContext;

        // The context delegate is stored before subscribing, because events may arrive right after
        // this call.
        eventAggregator.Subscribe<InternalOfficeClientChangedEvent>(OnEvent, EventThread.Background);
    }

    protected override void OnEventReceivedPreLock(InternalOfficeClientChangedEvent e)
    {
        using (Logging?.CreatePerformanceSensor("OfficeClientChangedNoahEvent"))
        {
            if (!ShouldProcessEvent(e))
            {
                return;
            }

            PersonalProfileChanges changes = clientHelper.Value.GetProfileChanges(e.ClientId, CurrentContext().FittingSessionId);

            if (changes.Changes == PersonalProfileChangesEnum.None)
            {
                return;
            }

            // These are int? comparisons, so a null age gives false and counts as not adult. For
            // example, PreviousAge 215 and NewAge 216 give a category change of true.
            bool previouslyAdult = changes.PreviousAge >= AdultAgeInMonths;
            bool currentlyAdult = changes.NewAge >= AdultAgeInMonths;

            applicationUsageLogging.Value.TrackEvent(new NoahClientDataChangedEvent
            {
                ReceivedWhileEventProcessingLocked = Locked,
                GenderChanged = changes.Changes.HasFlag(PersonalProfileChangesEnum.Gender),
                PatientAgeChanged = changes.Changes.HasFlag(PersonalProfileChangesEnum.Age),
                PatientAgeCategoryChanged = currentlyAdult != previouslyAdult,
            });
        }
    }

    protected override void ProcessEvent(InternalOfficeClientChangedEvent e)
    {
        if (!ShouldProcessEvent(e))
        {
            return;
        }

        lock (lockObject)
        {
            this.Log().Debug("Processing OfficeClientChanged event");
            clientHelper.Value.UpdatePersonalProfile(e.ClientId, CurrentContext().FittingSessionId);

            eventAggregator.Publish(new OfficeClientChangedEvent { ClientId = e.ClientId });
        }
    }

    private bool ShouldProcessEvent(InternalOfficeClientChangedEvent e)
    {
        // The event and the current context must both name a client, or the event is ignored.
        if (e.ClientId == null ||
            CurrentContext().ClientId == null)
        {
            return false;
        }

        // Processing only goes ahead when the "IsStandalone" condition exists and returns false
        // for a null argument. A missing condition means the event is skipped.
        Func<object, bool> isStandaloneCondition = conditionCatalog.GetCondition("IsStandalone");
        return isStandaloneCondition != null && !isStandaloneCondition(null);
    }
}
