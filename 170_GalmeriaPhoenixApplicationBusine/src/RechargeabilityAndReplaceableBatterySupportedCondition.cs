using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Validates whether any of the instruments has both rechargeable battery and replaceable battery.
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class RechargeabilityAndReplaceableBatterySupportedCondition : ConditionBase
    {
        private readonly IInstrumentSelectionManager instrumentSelectionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RechargeabilityAndReplaceableBatterySupportedCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="instrumentSelectionManager">The instrument selection manager.</param>
        [ImportingConstructor]
        public RechargeabilityAndReplaceableBatterySupportedCondition(
            ConditionSupport conditionSupport,
            IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsRechargeabilityAndReplaceableBatterySupported";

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

            // Without a session there is no selection to look at, so the condition is false.
            if (string.IsNullOrEmpty(sessionId))
            {
                return false;
            }

            var instrumentSelection = instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId);

            // No selected instrument on either side means nothing can qualify. The snapshot itself
            // is assumed non-null here.
            if (instrumentSelection.Left == null && instrumentSelection.Right == null)
            {
                return false;
            }

            // Stops at the first side that matches, so a single qualifying side is enough.
            foreach (var side in instrumentSelection.StrictSides())
            {
                var instrumentKey = instrumentSelection.Value(side);

                // Both kinds of battery must be on the same instrument; a rechargeable left and a
                // replaceable right does not count.
                if (InstrumentFeatures.HasRechargeableBattery(instrumentKey) && InstrumentFeatures.HasReplaceableBattery(instrumentKey))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Battery features depend on the selected instruments, so only instrument data changes
            // invalidate this condition.
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
