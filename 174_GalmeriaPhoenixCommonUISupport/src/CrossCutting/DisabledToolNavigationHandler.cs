/*
 * Navigates to a configured state when a subscribed event arrives, one of a subscription's views
 * is active and its condition holds. Subscribe registers one shared event handler per event type
 * on the event bus and records a subscription keyed to that handler. Unsubscribe removes the
 * record and drops the bus handler once nothing else uses it. Activity flags are computed at
 * subscribe time and recomputed after each AfterNewViewActivated event. Any handled event runs
 * TriggerConditions, which navigates for the first active subscription whose condition is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Notification;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting
{
    [Export(typeof(IDisabledToolNavigationHandler), typeof(IPhoenixModule), IsSingleton = true)]
    public class DisabledToolNavigationHandler : Module, IDisabledToolNavigationHandler, ILoggable
    {
        /// <summary>
        /// One registration: the target state, the condition checked when an event fires, the views
        /// that make it relevant, and whether any of those views is currently active.
        /// </summary>
        private class DisabledToolNavigationSubscription
        {
            public string StateToNavigate { get; set; }

            public Func<bool> Condition { get; set; }

            public IEnumerable<string> ViewsToReactOn { get; set; }

            public bool IsActive { get; set; }
        }

        private readonly Lazy<IViewController> viewController;
        private Lazy<ILogging<DisabledToolNavigationHandler>> logging;
        private NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory;

        /// <summary>
        /// Keys are subscriptions; the value is the event handler, shared by every subscription
        /// of a given event type.
        /// </summary>
        private Dictionary<DisabledToolNavigationSubscription, object> subscriptionToEventAction =
            new Dictionary<DisabledToolNavigationSubscription, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DisabledToolNavigationHandler"/> class.
        /// </summary>
        /// <param name="viewController">View Controleler</param>
        /// <param name="navigateToStateCommandWrapperFactory">Navigation Command</param>
        /// <param name="moduleSupport">Module Controleler</param>
        /// <param name="logging">Logging Controleler</param>
        [ImportingConstructor]
        public DisabledToolNavigationHandler(
            Lazy<IViewController> viewController,
            NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<DisabledToolNavigationHandler>> logging = null)
            : base(moduleSupport)
        {
            this.viewController = viewController;
            this.navigateToStateCommandWrapperFactory = navigateToStateCommandWrapperFactory;
            this.logging = logging;
        }

        /// <inheritdoc />
        public ILogging Logging { get => logging?.Value; }

        /// <inheritdoc />
        public override void Initialize()
        {
            // View activation only refreshes the flags; navigation is driven by the subscribed
            // events themselves.
            SubscribeToEvent<AfterNewViewActivated>(e => this.UpdateSubscriptionsActivationState());
        }

        /// <inheritdoc/>
        public void Subscribe<TEvent>(string[] viewsToReactOn, Func<bool> condition, string stateToNavigate)
            where TEvent : PhoenixEvent<TEvent>, new()
        {
            bool didSubscribe = true;
            Action<TEvent> action = null;

            // Reuses an existing handler of the same event type, so the bus gets only one
            // subscription per TEvent however many subscriptions share it.
            foreach (var handler in this.subscriptionToEventAction.Values)
            {
                if (handler is Action<TEvent> existing)
                {
                    action = existing;
                    didSubscribe = false;
                    break;
                }
            }

            if (didSubscribe)
            {
                action = (TEvent phoenixEvent) =>
                {
                    this.TriggerConditions<TEvent>();
                };

                this.SubscribeToEvent(action, EventThread.CurrentThread);
            }

            DisabledToolNavigationSubscription newSubscription = new DisabledToolNavigationSubscription
            {
                Condition = condition,
                StateToNavigate = stateToNavigate,
                IsActive = viewsToReactOn.Any(view =>
                        this.viewController.Value.IsInActiveViews(view)),
                ViewsToReactOn = viewsToReactOn,
            };
            // Keys are new objects compared by reference, so subscribing twice with the same views
            // and state adds a second entry rather than failing.
            this.subscriptionToEventAction.Add(
                newSubscription,
                action);

            Logging?.Info($"Subscribed to {typeof(TEvent)}, ViewsToReactOn: {viewsToReactOn}, StateToNavigate: {stateToNavigate}.");
        }

        /// <inheritdoc/>
        public void Unsubscribe<TEvent>(string[] viewsToReactOn, string stateToNavigate)
            where TEvent : PhoenixEvent<TEvent>, new()
        {
            // Matching uses only the view set and the target state, not TEvent; when several
            // entries match, the first one found is removed.
            DisabledToolNavigationSubscription subscription =
                this.subscriptionToEventAction.Keys.FirstOrDefault(x =>
                    AreEqual<TEvent>(x.ViewsToReactOn, viewsToReactOn) &&
                    x.StateToNavigate.Equals(stateToNavigate));

            // An unknown subscription is logged as an error and otherwise ignored.
            if (subscription == null)
            {
                Logging?.Error(
                    $"Unsubscribe was called for event or condition that was not subscribed before. " +
                    $"Event: {typeof(TEvent)}. ViewsToReactOn: {viewsToReactOn}, StateToNavigate: {stateToNavigate}.");
                return;
            }

            // The handler is unsubscribed only when no other subscription still shares it.
            if (this.subscriptionToEventAction[subscription] != null && this.subscriptionToEventAction[subscription] is Action<TEvent> action &&
                !this.subscriptionToEventAction.Any(x => x.Key != subscription && ReferenceEquals(x.Value, action)))
            {
                this.UnsubscribeFromEvent(action);
            }

            this.subscriptionToEventAction.Remove(subscription);
            Logging?.Info($"Unsubscribed from {typeof(TEvent)}, ViewsToReactOn: {viewsToReactOn}, StateToNavigate: {subscription.StateToNavigate}.");
        }

        private void UpdateSubscriptionsActivationState()
        {
            // Runs after every view activation so that TriggerConditions sees which subscriptions'
            // views are active now.
            foreach (DisabledToolNavigationSubscription key in this.subscriptionToEventAction.Keys)
            {
                key.IsActive = key.ViewsToReactOn.Any(view =>
                        viewController.Value.IsInActiveViews(view));
            }
        }

        private void TriggerConditions<TEvent>()
            where TEvent : PhoenixEvent<TEvent>, new()
        {
            // Selects active subscriptions of every event type, not only those of TEvent, because
            // the filter looks only at IsActive.
            var subscriptionsWithEvents = this.subscriptionToEventAction
                .Where(x => x.Key.IsActive);

            if (subscriptionsWithEvents.IsNullOrEmpty())
            {
                return;
            }

            // Conditions are checked in dictionary enumeration order, and navigation happens at
            // most once per event: the first true condition wins.
            foreach (var sub in subscriptionsWithEvents)
            {
                if (sub.Key.Condition())
                {
                    Logging?.Info("Trying to navigate to: " + sub.Key.StateToNavigate + ".");
                    // Builds the navigation command for the subscription's state with an empty
                    // callback and runs it right away.
                    navigateToStateCommandWrapperFactory(sub.Key.StateToNavigate, () => { }, null, null).Execute();
                    return;
                }
            }
        }

        /// <summary>
        /// Compares without regard to order: the counts must match and every view of the first list
        /// must appear in the second, so {A, B} matches {B, A} but not {A, C}.
        /// </summary>
        internal static bool AreEqual<TEvent>(IEnumerable<string> firstViews, IEnumerable<string> secondViews)
            where TEvent : PhoenixEvent<TEvent>, new()
        {
            if (firstViews.Count() != secondViews.Count())
            {
                return false;
            }

            return firstViews.All(view => secondViews.Contains(view));
        }
    }
}
