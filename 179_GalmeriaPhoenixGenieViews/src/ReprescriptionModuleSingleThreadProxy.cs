using System;
using System.Windows.Threading;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Reroutes re-prescription entry points onto the dispatcher, so base state is only touched on
    /// the UI thread.
    /// </summary>
    public abstract class ReprescriptionModuleSingleThreadProxy : ReprescriptionModule
    {
        protected ReprescriptionModuleSingleThreadProxy(
            Lazy<ISettingsReprescriber> settingsReprescriber,
            ReprescriptionHelper.Factory represcriptionHelperFactory,
            IModuleSupport moduleSupport,
            Lazy<IApplicationUsageLogging> applicationUsageLogging)
            : base(settingsReprescriber, represcriptionHelperFactory, moduleSupport, applicationUsageLogging)
        {
        }

        /// <summary>Subscribes a subscription with a subscriber. If the subscriber is already subscribed it will replace the existing subscription.</summary>
        /// <param name="subscription">Subscription to subscribe to represcribe requests.</param>
        public override void Subscribe(Subscription subscription)
        {
            // Invoke blocks the caller until the subscription is replaced, so the caller sees the
            // new subscriber afterwards.
            Invoke(() => base.Subscribe(subscription), DispatcherPriority.Normal);
        }

        /// <summary>Unsubscribes the current subscriber</summary>
        /// <param name="subscriber">Unsubscribes the current subscriber.</param>
        public override void Unsubscribe(Subscriber subscriber)
        {
            Invoke(() => base.Unsubscribe(subscriber), DispatcherPriority.Normal);
        }

        /// <summary>Checks the current represcription state of the represcription for Genie.</summary>
        /// <param name="handleUnknownPendingReprescriptions">Could be used to delimit the represcriptions that could be handled. Ex. true means that represcriptions that have unknown suggested causes could not hinder the closing.</param>
        /// <param name="handleKnownPendingReprescriptions">Could be used to delimit the represcriptions that could be handled. Ex. true means that represcriptions that have known suggested causes could not hinder the closing.</param>
        /// <returns>True if the represcription is done else false.</returns>
        public override bool ConfirmClosing(bool handleUnknownPendingReprescriptions, bool handleKnownPendingReprescriptions = true)
        {
            // The result is captured inside the delegate because Invoke returns nothing; it stays
            // false if the delegate does not run.
            bool result = false;
            Invoke(() => result = base.ConfirmClosing(handleUnknownPendingReprescriptions, handleKnownPendingReprescriptions), DispatcherPriority.Normal);
            return result;
        }
        protected override void CheckReprescriptionForStateMachine()
        {
            Invoke(base.CheckReprescriptionForStateMachine, DispatcherPriority.Normal);
        }

        protected override void OnReprescriptionSuggested(ReprescriptionSuggestedEvent e)
        {
            // State machine subscriptions are handled on the calling thread without dispatching,
            // since the state machine drives the sequence itself.
            if (CurrentSubscription?.ReprescriptionMethod == ReprescriptionMethod.DrivenByStateMachine)
            {
                base.OnReprescriptionSuggested(e);
            }
            else
            {
                // During a navigation flow the handling must finish before the flow continues, so
                // it runs synchronously.
                if (isNavigationFlowOngoing)
                {
                    Invoke(() => base.OnReprescriptionSuggested(e), DispatcherPriority.Normal);
                }
                else
                {
                    // Outside navigation the event is queued and the raiser does not wait, which
                    // avoids blocking the publishing thread.
                    BeginInvoke(() => base.OnReprescriptionSuggested(e), DispatcherPriority.Normal);
                }
            }
        }

        protected override void ReprescriptionDrivenByStateMachine()
        {
            Invoke(base.ReprescriptionDrivenByStateMachine, DispatcherPriority.Normal);
        }

        protected override void ReprescriptionDrivenByStateMachineIgnoreEvents()
        {
            Invoke(base.ReprescriptionDrivenByStateMachineIgnoreEvents, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Clears the represcription cause from the suggested ReprescriptionCases and completes the represcription if there are no more suggested ReprescriptionCases 
        /// to <see cref="ReprescriptionMethod.DrivenByStateMachine"/>.        
        /// </summary>
        /// <param name="causeToRemove">Cause to remove from suggested causes.</param>
        /// <returns>The result of the method.</returns>
        /// <remarks>Should be called in state machine in the end of callback the state is going to continue with</remarks>
        public override bool TryClearReprescriptionCause(ReprescriptionCause causeToRemove)
        {
            // Same capture pattern as ConfirmClosing: false is returned if the base call does not
            // run.
            bool result = false;
            Invoke(() => result = base.TryClearReprescriptionCause(causeToRemove), DispatcherPriority.Normal);
            return result;
        }
    }
}
