using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Condition that verifies that the instrument supports visual buttons and taps (stdlineVisualButtonAndTaps).
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal class IsVisualButtonsAndTapsAvailableCondition : ConditionBase
    {
        /// <summary>
        /// Derived conditions reach the selection through the base IsTrue rather than this field,
        /// because it is private.
        /// </summary>
        private readonly IInstrumentSelectionManager instrumentSelectionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsVisualButtonsAndTapsAvailableCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="instrumentSelectionManager">An instrument selection manager to query the selected instruments.</param>
        [ImportingConstructor]
        public IsVisualButtonsAndTapsAvailableCondition(
            ConditionSupport conditionSupport,
            IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsVisualButtonsAndTapsAvailable";

        /// <summary>
        /// Determines if the condition is true; defined in derived classes.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsTrue(object payload)
        {
            var sessionId = Context().FittingSessionId;
            var instrumentSelectionSnapshot = instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId);

            // Each side is checked for each feature; a missing side must be handled by
            // InstrumentFeatures, since no null check on the snapshot or its sides is made here.
            // Any single match on either side is enough, e.g. a control wheel on the right alone
            // gives true.
            return
                InstrumentFeatures.HasAnyPushButton(instrumentSelectionSnapshot.Left) ||
                InstrumentFeatures.HasAnyPushButton(instrumentSelectionSnapshot.Right) ||
                InstrumentFeatures.HasControlWheel(instrumentSelectionSnapshot.Left) ||
                InstrumentFeatures.HasControlWheel(instrumentSelectionSnapshot.Right) ||
                InstrumentFeatures.HasWirelessRF(instrumentSelectionSnapshot.Left) ||
                InstrumentFeatures.HasWirelessRF(instrumentSelectionSnapshot.Right);
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Null filters invalidate on every settings requery and session load regardless of
            // session. A derived class that overrides this method replaces these triggers.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(null);
            IsInvalidatedBy<SessionDataLoadedEvent>(null);
        }
    }
}
