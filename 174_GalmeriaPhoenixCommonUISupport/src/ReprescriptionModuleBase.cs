/*
 * Routes represcription suggestions, which arrive as events, to the current subscription. The
 * subscription's method decides whether to represcribe, ask the user, hold the suggestion as
 * pending, or pass it to default handling. Initialize wires the event handlers and three commands,
 * then installs the default subscription. When a view model subscribes over a non-default
 * subscription, the replaced subscription and a snapshot of its pending event go onto a stack and
 * are restored when the view model unsubscribes. Pending suggestions are merged per cause into
 * CurrentPendingEvent. Causes that default handling cannot place collect in
 * CurrentUnknownPendingEvent until an unsubscribe replays or reports them. Derived modules supply
 * the actual represcription and the user prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Module that handles re-representing of firm-/software- and custom data upgrade/downgrade operations.
/// Represription can either be driven by the fitting UI or by the navigation.
/// </summary>
public abstract class ReprescriptionModuleBase : Module, IReprescriptionModule
{
    /// <summary>
    /// Holds subscriptions that a view-model subscription replaced, each with a snapshot of its
    /// pending event. The top entry is restored when that view model unsubscribes, and the whole
    /// stack is dropped when the state machine unsubscribes.
    /// </summary>
    private readonly Stack<SubscriberState> subscriberStack;
    /// <summary>
    /// Resolved only when Unsubscribe has unclaimed unknown suggestions to report.
    /// </summary>
    private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;
    /// <summary>
    /// Both cause arrays are assigned only in this constructor and stay empty. Default handling
    /// therefore treats every cause as unknown and none as ignored.
    /// </summary>
    protected readonly ReprescriptionCause[] DefaultKnownCauses;
    protected readonly ReprescriptionCause[] DefaultIgnoredCauses;
    /// <summary>
    /// True between a navigation-flow-started and a navigation-flow-finished event; derived modules
    /// can read it.
    /// </summary>
    protected bool isNavigationFlowOngoing;

    /// <summary>
    /// Methods here read this without a null check, so Initialize must have installed the default
    /// subscription first.
    /// </summary>
    protected Subscription CurrentSubscription { get; private set; }
    /// <summary>
    /// Suggestions held for the current subscription, merged per cause as they arrive; null when
    /// nothing is pending.
    /// </summary>
    protected ReprescriptionSuggestedEvent CurrentPendingEvent { get; private set; }
    /// <summary>
    /// Suggestions in which default handling found no known cause. They survive subscription
    /// changes until Unsubscribe replays or reports them.
    /// </summary>
    protected ReprescriptionSuggestedEvent CurrentUnknownPendingEvent { get; private set; }

    protected ReprescriptionModuleBase(IModuleSupport moduleSupport, Lazy<IApplicationUsageLogging> applicationUsageLogging)
        : base(moduleSupport)
    {
        this.applicationUsageLogging = applicationUsageLogging;
        subscriberStack = new Stack<SubscriberState>();
        // no caller names default causes: a derived module's subscriptions bring their own
        DefaultKnownCauses = [];
        DefaultIgnoredCauses = [];
    }

    /// <summary>True when a default-handled suggestion is to be confirmed by the user; by default it is represcribed without asking.</summary>
    protected virtual bool ShouldAskForReprescription(ReprescriptionSuggestedEvent e) => false;

    public override void Initialize()
    {
        // All three handlers are dispatched on the UI thread.
        SubscribeToEvent<ReprescriptionSuggestedEvent>(OnReprescriptionSuggested, EventThread.UIThread);
        SubscribeToEvent<NotifyNavigationFlowStartedEvent>(OnNavigationFlowStarted, EventThread.UIThread);
        SubscribeToEvent<NotifyNavigationFlowFinishedEvent>(OnNavigationFlowFinished, EventThread.UIThread);

        // The state-machine commands only switch the current subscription; their can-execute
        // predicates always return true.
        var represcriptionDrivenByStateMachine =
            new PhoenixCommand((args) => ReprescriptionDrivenByStateMachine(), (args) => true)
            {
                Id = nameof(ReprescriptionDrivenByStateMachine)
            };
        RegisterCommand(represcriptionDrivenByStateMachine);

        var represcriptionDrivenByStateMachineIgnoreEvents =
            new PhoenixCommand((args) => ReprescriptionDrivenByStateMachineIgnoreEvents(), (args) => true)
            {
                Id = nameof(ReprescriptionDrivenByStateMachineIgnoreEvents)
            };
        RegisterCommand(represcriptionDrivenByStateMachineIgnoreEvents);

        // This command is registered under the id "ReprescribeIfSuggested", not under its method
        // name like the other two.
        var checkReprescriptionForStateMachine = new PhoenixCommand((args) => CheckReprescriptionForStateMachine(), (args) => true)
        {
            Id = "ReprescribeIfSuggested"
        };
        RegisterCommand(checkReprescriptionForStateMachine);

        // Gives CurrentSubscription its first value, which the event handlers and ConfirmClosing
        // dereference directly.
        ActivateDefaultSubscriber();
    }

    private void OnNavigationFlowStarted(NotifyNavigationFlowStartedEvent e)
    {
        isNavigationFlowOngoing = true;
    }

    private void OnNavigationFlowFinished(NotifyNavigationFlowFinishedEvent e)
    {
        isNavigationFlowOngoing = false;
    }

    /// <summary>
    /// Subscribes to the ReprescriptionModule and overwrites the previous subscriber.
    /// </summary>
    /// <param name="subscription"></param>
    /// <remarks>
    /// When trying to activate a new state machine subscription next to a pending UI subscriber.
    /// Deactivate navigation of current fitting flow before trying to subscribe via state machine!!!
    /// </remarks>
    public virtual void Subscribe(Subscription subscription)
    {
        if (subscription == null)
        {
            throw new ArgumentNullException(nameof(subscription), @"Subscription data missing");
        }

        switch (subscription.Subscriber)
        {
            // The default subscription is installed only when no subscription is current;
            // otherwise the call changes nothing.
            case Subscriber.Default:
                if (CurrentSubscription == null)
                {
                    goto case Subscriber.StateMachine;
                }
                break;
            // A view model that subscribes over the default subscription replaces it without
            // stacking, because Unsubscribe reinstalls the default when the stack is empty.
            case Subscriber.ViewModel:
                if (CurrentSubscription.Subscriber == Subscriber.Default)
                {
                    goto case Subscriber.StateMachine;
                }

                // Snapshots the replaced subscription with a new event object carrying the pending
                // event's session id, flags, cases and synchronization context.
                var subscriberState = new SubscriberState
                {
                    Subscription = CurrentSubscription,
                    PendingEvent = CurrentPendingEvent == null
                        ? null
                        : new ReprescriptionSuggestedEvent
                        {
                            FittingSessionId = CurrentPendingEvent.FittingSessionId,
                            OriginatesInNoah = CurrentPendingEvent.OriginatesInNoah,
                            ReprescriptionCases = CurrentPendingEvent.ReprescriptionCases,
                            SynchronizationContext = CurrentPendingEvent.SynchronizationContext,
                        }
                };
                // The view model starts with no pending suggestions; the saved ones return through
                // the stack when it unsubscribes.
                CurrentPendingEvent = null;
                subscriberStack.Push(subscriberState);
                goto case Subscriber.StateMachine;

            case Subscriber.StateMachine:
                // A state-machine subscription replaces the current one without saving it.
                CurrentSubscription = subscription;
                break;

            default:
                throw new NotSupportedException(@"Unknown subscriber");
        }
    }


    /// <summary>
    /// Can lead to a state change request in fitting UI.
    /// Check if there are any pending represcription suggestions. 
    /// Ask user if settings should be represcribe and perform represcription if requested.
    /// </summary>
    /// <returns>True if closing is confirmed or if represcribe with no or default subscriber.</returns>
    public virtual bool ConfirmClosing(bool handleUnknownPendingReprescriptions, bool handleKnownPendingReprescriptions)
    {
        // Only the two closing methods inspect pending suggestions. Every other method falls
        // through to clearing them and confirming.
        switch (CurrentSubscription.ReprescriptionMethod)
        {
            case ReprescriptionMethod.AskUserWhenClosing:
            case ReprescriptionMethod.SubscriberReprescribesWhenClosing:
                if (!IsReprescriptionSuggested())
                {
                    break;
                }

                // Known cases go first to the subscriber hook and then to the user. Only a Cancel
                // answer keeps the pending event and refuses closing.
                if (AnyKnownReprescriptionCases(CurrentPendingEvent, CurrentSubscription.KnownCauses))
                {
                    if (handleKnownPendingReprescriptions)
                    {
                        if (CurrentSubscription.HandledBySubscriber != null &&
                            CurrentSubscription.HandledBySubscriber(CurrentPendingEvent))
                        {
                            ClearPendingEvent();
                            return true;
                        }

                        var confirmationResult = AskUserForReprescription(CurrentPendingEvent);
                        CurrentSubscription.ConfirmationResult?.Invoke(confirmationResult);
                        if (confirmationResult == ReprescribeSettingsConfirmationResult.Cancel)
                        {
                            return false;
                        }

                        ClearPendingEvent();
                        return true;
                    }

                    // When known cases are not to be handled here, they are dropped so that only
                    // unknown ones remain for the next check.
                    RemovePendingReprescriptions(CurrentSubscription.KnownCauses);
                }

                // Unknown cases go to default handling. With the empty default cause lists, any
                // case reaching this point is stored as unknown pending and closing is confirmed.
                if (handleUnknownPendingReprescriptions &&
                    AnyUnknownReprescriptionCases(CurrentPendingEvent, CurrentSubscription.KnownCauses))
                {
                    if (DefaultEventHandling(CurrentPendingEvent))
                    {
                        ClearPendingEvent();
                        return true;
                    }

                    return false;
                }

                break;
        }

        ClearPendingEvent();
        return true;
    }

    /// <summary>
    /// Removes the represcription case from the current pending event and any subscriber state.
    /// </summary>
    /// <param name="causeToRemove">The represcription cause containing information about the represcription in the instrument settings.</param>
    /// <returns>Returns true if the cause has been removed.</returns>
    public virtual bool TryClearReprescriptionCause(ReprescriptionCause causeToRemove)
    {
        // With no pending event or case list there is nothing to remove.
        if (CurrentPendingEvent?.ReprescriptionCases?.Represcriptions is null)
        {
            return false;
        }

        // The session id is captured before the current event may be nulled, so that stacked
        // snapshots of the same session can be matched afterwards.
        var fittingSessionId = CurrentPendingEvent.FittingSessionId;
        var removedReprescriptionCause = RemoveFromReprescriptionSuggestedEvent(CurrentPendingEvent, causeToRemove);
        // An emptied pending event is dropped so that IsReprescriptionSuggested turns false.
        if (CurrentPendingEvent.ReprescriptionCases.Represcriptions.Length == 0)
        {
            CurrentPendingEvent = null;
        }

        subscriberStack.ForEach(state =>
        {
            var subscriberStatePendingEvent = state.PendingEvent;
            if (subscriberStatePendingEvent is null)
            {
                return;
            }

            // Only snapshots from the same fitting session are changed. For example, removing
            // cause X from a snapshot holding only X nulls that snapshot, while a snapshot from
            // another session is left intact.
            if (subscriberStatePendingEvent.FittingSessionId.Equals(fittingSessionId) &&
                RemoveFromReprescriptionSuggestedEvent(subscriberStatePendingEvent, causeToRemove))
            {
                if (subscriberStatePendingEvent.ReprescriptionCases.Represcriptions.Length == 0)
                {
                    state.PendingEvent = null;
                }

                removedReprescriptionCause = true;
            }
        });

        // True if the cause was removed from the current event or from any stacked snapshot.
        return removedReprescriptionCause;
    }

    /// <summary>
    /// Unsubscribe from the ReprescriptionModule, but only if the subscriber to unsubscribe is the current one.
    /// </summary>
    /// <param name="subscriber"></param>
    public virtual void Unsubscribe(Subscriber subscriber)
    {
        switch (subscriber)
        {
            case Subscriber.Default:
                // The default subscription is never removed, only replaced.
                throw new InvalidOperationException(@"The default subscriber can't unsubscribe");

            case Subscriber.StateMachine:
                // Returns early unless the state machine is current, so an unsubscribe that
                // arrives late leaves a newer subscriber in place.
                if (CurrentSubscription.Subscriber != Subscriber.StateMachine)
                {
                    return;
                }

                // Drops all saved subscriptions and their snapshots. CurrentPendingEvent itself is
                // kept for the default subscription that follows.
                subscriberStack.Clear();
                break;

            case Subscriber.ViewModel:
                if (CurrentSubscription.Subscriber != Subscriber.ViewModel)
                {
                    return;
                }

                // Restores the subscription the view model replaced, together with the pending
                // snapshot taken in Subscribe.
                if (subscriberStack.Count > 0)
                {
                    var lastState = subscriberStack.Pop();
                    CurrentSubscription = lastState.Subscription;
                    CurrentPendingEvent = lastState.PendingEvent;
                    // Unknown suggestions gathered in the meantime are replayed through the normal
                    // handler as soon as the restored subscription knows at least one of their
                    // causes.
                    if (CurrentUnknownPendingEvent != null &&
                        AnyKnownReprescriptionCases(CurrentUnknownPendingEvent, CurrentSubscription.KnownCauses))
                    {
                        OnReprescriptionSuggested(CurrentUnknownPendingEvent);
                        ClearUnknownPendingEvent();
                    }

                    return;
                }

                // With nothing stacked, the view model falls back to the default subscription, as
                // a state-machine unsubscribe does.
                break;

            default:
                throw new NotSupportedException(@"This case is not supported yet!");
        }

        // Nulled so that the null check in Subscribe lets ActivateDefaultSubscriber install the
        // default.
        CurrentSubscription = null;

        // Unknown suggestions still unclaimed on fallback to the default are logged as an error,
        // reported as suspicious behaviour, then discarded. For example, causes X and Y give
        // "Unexpected represcription cause:  X Y".
        if (CurrentUnknownPendingEvent != null)
        {
            var unexpectedCause =
                CurrentUnknownPendingEvent.ReprescriptionCases.Represcriptions.Aggregate(
                    @"Unexpected represcription cause: ",
                    (current, represcriptionCase) => current + " " + represcriptionCase.Cause);
            this.Logger().Error(unexpectedCause);
            applicationUsageLogging.Value.TrackSuspiciousApplicationBehaviour(
                SuspiciousApplicationBehaviourCategory.Represcription,
                SuspiciousApplicationBehaviourUseCase.UnknownPendingReprescriptionEvent,
                [unexpectedCause]);
            ClearUnknownPendingEvent();
        }
        ActivateDefaultSubscriber();
    }
    
    protected virtual void OnReprescriptionSuggested(ReprescriptionSuggestedEvent e)
    {
        if (e is null)
        {
            throw new ArgumentNullException(nameof(e), @"Event object cannot be null!");
        }

        // Events without a case list are ignored without any handling.
        if (e.ReprescriptionCases is null)
        {
            return;
        }

        if (this.Logger().IsDebugEnabled && e.ReprescriptionCases?.Represcriptions is not null)
        {
            var causes = string.Join(",", e.ReprescriptionCases.Represcriptions?.Select(rc => rc.Cause));
            this.Logger().Debug("OnReprescriptionSuggested: " + causes);
        }
        
        // The current subscription's method selects the handling path; an unlisted method throws.
        switch (CurrentSubscription.ReprescriptionMethod)
        {
            case ReprescriptionMethod.Default:
                DefaultEventHandling(e);
                break;

            case ReprescriptionMethod.Silent:
                // When the event's act-changed flag is set, default handling is used even for a
                // silent subscription.
                if (e.IsActChangedInNoah)
                {
                    DefaultEventHandling(e);
                    break;
                }

                SilentEventHandling(e);
                break;

            case ReprescriptionMethod.DrivenByStateMachine:
            case ReprescriptionMethod.SubscriberReprescribesWhenClosing:
                // A subscription that knows ProgramChanged holds only events containing that cause
                // and sends the rest to default handling. State-machine subscriptions are created
                // with no known causes, so they hold every event.
                if (CurrentSubscription.KnownCauses.Contains(ReprescriptionCause.ProgramChanged))
                {
                    if (e.ReprescriptionCases.Represcriptions.Select(r => r.Cause)
                        .Contains(ReprescriptionCause.ProgramChanged))
                    {
                        SetAsPendingEvent(e);
                    }
                    else
                    {
                        DefaultEventHandling(e);
                    }
                }
                else
                {
                    SetAsPendingEvent(e);
                }

                break;

            case ReprescriptionMethod.AskUserWhenClosing:
                // An event is held for closing only if it carries a known cause and its
                // act-changed flag is unset; otherwise it goes to default handling.
                if (e.IsActChangedInNoah ||
                    !AnyKnownReprescriptionCases(e, CurrentSubscription.KnownCauses))
                {
                    DefaultEventHandling(e);
                    break;
                }
                SetAsPendingEvent(e);
                break;

            // The suggestion is neither held nor handled, so it is lost.
            case ReprescriptionMethod.DrivenByStateMachineIgnoreEvents:
                // Ignore events
                break;

            case ReprescriptionMethod.AskUserImmediately:
                AskUserImmediately(e);
                break;

            default:
                throw new NotSupportedException(@"Invalid represcription method");
        }
    }

    /// <summary>
    /// Returns true when the event was ignored or stored as unknown pending. False means neither
    /// applied and nothing was done.
    /// </summary>
    protected virtual bool DefaultEventHandling(ReprescriptionSuggestedEvent e)
    {
        if (AnyIgnoredReprescriptionCases(e, DefaultIgnoredCauses))
        {
            // Ignored events will not lead to a represcription in a default subscriber.
            return true;
        }

        // With the empty default causes, every event with at least one case ends up here.
        if (AnyUnknownReprescriptionCases(e, DefaultKnownCauses))
        {
            var unexpectedCause =
                e.ReprescriptionCases.Represcriptions.Aggregate(@"Unknown represcription cause: ",
                    (current, represcriptionCase) => current + " " + represcriptionCase.Cause);
            this.Logger().Warn(unexpectedCause);
            SetAsUnknownPendingEvent(e);
            return true;
        }

        return false;
    }

    private Subscription CreateSubscription(Subscriber subscriber,
        ReprescriptionMethod represcriptionMethod,
        ReprescriptionCause[] knownCauses)
    {
        return new Subscription
        {
            Subscriber = subscriber,
            ReprescriptionMethod = represcriptionMethod,
            KnownCauses = knownCauses
        };
    }

    private void AskUserImmediately(ReprescriptionSuggestedEvent e)
    {
        // With no known case, the event goes to default handling and the user is not asked.
        if (!AnyKnownReprescriptionCases(e, CurrentSubscription.KnownCauses))
        {
            // If there are not any known cases, we fallback to the default subscriber.
            DefaultEventHandling(e);
            return;
        }

        // A hook returning true means the subscriber has dealt with the event, so no prompt is
        // shown.
        if (CurrentSubscription.HandledBySubscriber != null &&
            CurrentSubscription.HandledBySubscriber(e))
            return;

        ReprescribeSettingsConfirmationResult confirmationResult = AskUserForReprescription(e);
        CurrentSubscription.ConfirmationResult?.Invoke(confirmationResult);
    }

    private void SilentEventHandling(ReprescriptionSuggestedEvent e)
    {
        if (AnyKnownReprescriptionCases(e, CurrentSubscription.KnownCauses))
        {
            // Known cases are represcribed unless the subscriber hook takes them. If the hook
            // accepts, nothing else happens.
            if (CurrentSubscription.HandledBySubscriber == null ||
                !CurrentSubscription.HandledBySubscriber(e))
            {
                Represcribe(e);
                return;
            }
        }
        else
        {
            // An event without known cases but with at least one case goes to default handling; an
            // empty case list is left alone.
            if (AnyUnknownReprescriptionCases(e, CurrentSubscription.KnownCauses))
            {
                DefaultEventHandling(e);
            }
        }
    }

    protected abstract void Represcribe(ReprescriptionSuggestedEvent e);

    /// <summary>
    /// Lets the user decide wether to apply represcription changes on the next fitting UI screen.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    protected abstract ReprescribeSettingsConfirmationResult AskUserForReprescription(ReprescriptionSuggestedEvent e);

    protected void ActivateDefaultSubscriber()
    {
        Subscribe(CreateSubscription(Subscriber.Default, ReprescriptionMethod.Default, DefaultKnownCauses));
    }

    protected bool IsReprescriptionSuggested()
    {
        return CurrentPendingEvent != null;
    }

    /// <summary>
    /// The hook receives the merged event, not only the newly arrived one.
    /// </summary>
    private void SetAsPendingEvent(ReprescriptionSuggestedEvent newEvent)
    {
        CurrentPendingEvent = MergeReprescriptionCases(CurrentPendingEvent, newEvent);
        CurrentSubscription.PendingReprescriptionAdded?.Invoke(CurrentPendingEvent);
    }

    protected void ClearPendingEvent()
    {
        // A missing event or case list leaves the pending state untouched.
        if (CurrentPendingEvent?.ReprescriptionCases?.Represcriptions is null)
        {
            return;
        }

        var represcriptionCauses = CurrentPendingEvent.ReprescriptionCases.Represcriptions.Select(represcriptionCase => represcriptionCase.Cause);
        // A same-session snapshot is nulled only when every cause in it is also in the current
        // event. For example, current {X, Y} clears a snapshot {X} but keeps a snapshot {X, Z}.
        subscriberStack.ForEach(state =>
        {
            var subscriberStatePendingEvent = state.PendingEvent;
            if (subscriberStatePendingEvent is null)
            {
                return;
            }

            if (subscriberStatePendingEvent.FittingSessionId.Equals(CurrentPendingEvent.FittingSessionId))
            {
                var allRepresriptionsCleared = subscriberStatePendingEvent.ReprescriptionCases.Represcriptions
                    .All(represcriptionCase => represcriptionCauses.Contains(represcriptionCase.Cause));
                if (allRepresriptionsCleared)
                {
                    state.PendingEvent = null;
                }
            }
        });

        // Nulled only after the loop, because the loop reads CurrentPendingEvent's session id.
        CurrentPendingEvent = null;
    }

    private void SetAsUnknownPendingEvent(ReprescriptionSuggestedEvent newEvent)
    {
        // Unknown suggestions accumulate by cause until ClearUnknownPendingEvent runs.
        CurrentUnknownPendingEvent = MergeReprescriptionCases(CurrentUnknownPendingEvent, newEvent);
    }

    protected void ClearUnknownPendingEvent()
    {
        CurrentUnknownPendingEvent = null;
    }

    private ReprescriptionSuggestedEvent MergeReprescriptionCases(
        ReprescriptionSuggestedEvent currentPendingEvent,
        ReprescriptionSuggestedEvent newEvent)
    {
        // With nothing pending, the new event itself becomes the pending event.
        if (currentPendingEvent == null)
        {
            return newEvent;
        }

        // The merged event gets only the concatenated cases and the session id of the already
        // pending event; its other properties keep their defaults.
        newEvent = new ReprescriptionSuggestedEvent
        {
            ReprescriptionCases = new ReprescriptionCases
            {
                Represcriptions = new[] { currentPendingEvent.ReprescriptionCases.Represcriptions, newEvent.ReprescriptionCases.Represcriptions }
                    .SelectMany(x => x).ToArray()
            },
            FittingSessionId = currentPendingEvent.FittingSessionId,
        };

        RemoveDuplicateReprescriptionCases(newEvent.ReprescriptionCases);
        return newEvent;
    }

    /// <summary>
    /// Folds cases of equal cause into the first one, in place. For example, A(X, left [1]) and
    /// B(X, left [2], right [3]) become A(X, left [1, 2], right [3]), and B is dropped.
    /// First-occurrence order is kept.
    /// </summary>
    private static void RemoveDuplicateReprescriptionCases(ReprescriptionCases cases)
    {
        var represcriptionCases = new List<ReprescriptionCase>();
        foreach (var represcriptionCase in cases.Represcriptions)
        {
            var sameCauseReprescriptionCases = cases.Represcriptions
                .Where(r => r.Cause == represcriptionCase.Cause).ToArray();
            if (represcriptionCases.All(c => c.Cause != represcriptionCase.Cause))
            {
                if (sameCauseReprescriptionCases.Any())
                {
                    foreach (var sameCauseReprescriptionCase in sameCauseReprescriptionCases)
                    {
                        // Per side, programs are unioned without repeats when the kept case
                        // already has that side; otherwise they are copied over.
                        foreach (var side in sameCauseReprescriptionCase.Programs.StrictSides())
                        {
                            var programs = represcriptionCase.Programs.HasSide(side) ?
                                represcriptionCase.Programs.Value(side)
                                    .Concat(sameCauseReprescriptionCase.Programs.Value(side)).Distinct().ToArray() :
                                sameCauseReprescriptionCase.Programs.Value(side);
                            represcriptionCase.Programs.Assign(side, programs);
                        }
                    }
                }
                represcriptionCases.Add(represcriptionCase);
            }
        }
        cases.Represcriptions = represcriptionCases.ToArray();
    }

    /// <summary>
    /// Check if the event contains at least one represcription case that is covered
    /// by the given known causes.
    /// </summary>
    /// <param name="e">The represcription request to check.</param>
    /// <param name="knownCauses">The causes to look for in this event.</param>
    /// <returns>Returns <code>true</code> if there is a represcription case covered by the given known causes.</returns>
    private static bool AnyKnownReprescriptionCases(ReprescriptionSuggestedEvent e,
        ReprescriptionCause[] knownCauses)
    {
        // An empty knownCauses list makes this false.
        return e.ReprescriptionCases.Represcriptions.Any(c => knownCauses.Contains(c.Cause));
    }

    /// <summary>
    /// Check if the event contains at least one represcription case that is not covered
    /// by the <code>CurrentSubscription</code>.
    /// </summary>
    /// <param name="e">The represcription request to check.</param>
    /// <param name="knownCauses">The causes to filter out in this event.</param>
    /// <returns>Returns <code>true</code> if there is a represcription case not covered by the <code>DefaultSubscriber</code>.</returns>
    protected static bool AnyUnknownReprescriptionCases(
        ReprescriptionSuggestedEvent e,
        ReprescriptionCause[] knownCauses)
    {
        // An empty knownCauses list makes this true for any event with at least one case.
        return e.ReprescriptionCases.Represcriptions.Any(c => !knownCauses.Contains(c.Cause));
    }

    /// <summary>
    /// Check if the event contains at least one represcription case which should be ignored
    /// by the <code>DefaultSubscriber</code>.
    /// </summary>
    /// <param name="e">The represcription request to check.</param>
    /// <param name="ignoredCauses">The causes to ignore in this event.</param>
    /// <returns>Returns <code>true</code> if there is a represcription case which should be ignored by the <code>DefaultSubscriber</code>.</returns>
    protected static bool AnyIgnoredReprescriptionCases(
        ReprescriptionSuggestedEvent e,
        ReprescriptionCause[] ignoredCauses)
    {
        return e.ReprescriptionCases.Represcriptions.Any(c => ignoredCauses.Contains(c.Cause));
    }

    private void RemovePendingReprescriptions(ReprescriptionCause[] represcriptionToRemove)
    {
        // Removes from a copy because the array being iterated is not changed. Remaining cases
        // keep their order.
        var requestedRepressciptions = CurrentPendingEvent.ReprescriptionCases.Represcriptions.ToList();

        foreach (var represcription in CurrentPendingEvent.ReprescriptionCases.Represcriptions)
        {
            if (represcriptionToRemove.Contains(represcription.Cause))
            {
                requestedRepressciptions.Remove(represcription);
            }
        }

        CurrentPendingEvent.ReprescriptionCases.Represcriptions = requestedRepressciptions.ToArray();
    }

    protected virtual void ReprescriptionDrivenByStateMachine()
    {
        // Empty known causes make every suggestion pending while the state machine drives the
        // flow.
        Subscribe(CreateSubscription(Subscriber.StateMachine, ReprescriptionMethod.DrivenByStateMachine, []));
    }

    protected virtual void ReprescriptionDrivenByStateMachineIgnoreEvents()
    {
        Subscribe(
            CreateSubscription(Subscriber.StateMachine,
                ReprescriptionMethod.DrivenByStateMachineIgnoreEvents, []));
    }

    protected virtual void CheckReprescriptionForStateMachine()
    {
        // A view model in front keeps control, so the command does nothing.
        if (CurrentSubscription.Subscriber == Subscriber.ViewModel)
        {
            return;
        }

        // Restores the default subscription only if the state machine is current, and drops the
        // stack.
        Unsubscribe(Subscriber.StateMachine);

        // Suggestions held during the state-machine phase survive the unsubscribe. They then pass
        // through default handling, which stores them as unknown pending, and are cleared.
        if (IsReprescriptionSuggested())
        {
            DefaultEventHandling(CurrentPendingEvent);
            ClearPendingEvent();
        }
    }

    /// <summary>
    /// Removes represcription cases empty and with the given <paramref name="filteredCause"/> from
    /// <paramref name="pendingEvent"/>.
    /// </summary>
    /// <param name="pendingEvent">The event from which represcription cases should be removed.</param>
    /// <param name="filteredCause">Which cause to remove.</param>
    /// <returns>False if no cases were removed.</returns>
    internal static bool RemoveFromReprescriptionSuggestedEvent(ReprescriptionSuggestedEvent pendingEvent,
        ReprescriptionCause filteredCause)
    {
        // Written back only when the count changes. For example, [X, Y, X] with X removed becomes
        // [Y] and returns true, while removing Z returns false.
        var beforeReprescriptionCaseCount = pendingEvent.ReprescriptionCases.Represcriptions.Length;
        var remainingReprescriptionCases = pendingEvent.ReprescriptionCases.Represcriptions
            .Where(represcriptionCase => !represcriptionCase.Cause.Equals(filteredCause)).ToArray();
        var afterReprescriptionCaseCount = remainingReprescriptionCases.Length;
        if (beforeReprescriptionCaseCount != afterReprescriptionCaseCount)
        {
            pendingEvent.ReprescriptionCases.Represcriptions = remainingReprescriptionCases;
            return true;
        }

        return false;
    }
}
