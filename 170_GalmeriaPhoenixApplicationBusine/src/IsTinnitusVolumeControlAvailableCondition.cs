using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Condition that is true when tinnitus volume control should be visible (VC-tinnitus hardware is present)
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class IsTinnitusVolumeControlAvailableCondition : IsVisualButtonsAndTapsAvailableCondition
    {
        /// <summary>
        /// Lazy defers creating the tinnitus manager until the first evaluation that passes the
        /// base check.
        /// </summary>
        private readonly Lazy<ITinnitusManager> tinnitusManager;

        [ImportingConstructor]
        public IsTinnitusVolumeControlAvailableCondition(
            ConditionSupport conditionSupport,
            IInstrumentSelectionManager instrumentSelectionManager,
            Lazy<ITinnitusManager> tinnitusManager)
            : base(conditionSupport, instrumentSelectionManager)
        {
            this.tinnitusManager = tinnitusManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsTinnitusVolumeControlAvailable";

        /// <summary>
        /// Determines if the condition is true; defined in derived classes.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsTrue(object payload)
        {
            // Check if visual buttons and taps are available first
            if (!base.IsTrue(payload))
            {
                // The tinnitus manager is never asked when no push button, control wheel or
                // wireless RF is present, so tinnitus support alone is not enough.
                return false;
            }

            // Check if tinnitus manager supports tinnitus
            return tinnitusManager.Value.IsTinnitusSupported(Context().FittingSessionId);
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // The null filter means every settings requery and session load event invalidates this
            // condition, whatever session it came from. These are the same triggers the base class
            // registers, restated here because this override replaces them.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(null);
            IsInvalidatedBy<SessionDataLoadedEvent>(null);
        }
    }
}
