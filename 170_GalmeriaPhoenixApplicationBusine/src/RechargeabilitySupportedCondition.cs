using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Validates whether any of the instruments supports charging.
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class RechargeabilitySupportedCondition : ConditionBase
    {
        private readonly IInstrumentSelectionManager instrumentSelectionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RechargeabilitySupportedCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="instrumentSelectionManager">The instrument selection manager.</param>
        [ImportingConstructor]
        public RechargeabilitySupportedCondition(
            ConditionSupport conditionSupport,
            IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsRechargeabilitySupported";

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

            // No selected instrument on either side means charging cannot be supported. The
            // snapshot itself is assumed non-null here.
            if (instrumentSelection.Left == null && instrumentSelection.Right == null)
            {
                return false;
            }

            // Stops at the first side with a rechargeable battery; a single qualifying side is
            // enough, e.g. a monaural right fitting that charges gives true.
            foreach (var side in instrumentSelection.StrictSides())
            {
                var instrumentKey = instrumentSelection.Value(side);

                if (InstrumentFeatures.HasRechargeableBattery(instrumentKey))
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
            // Charging support depends only on the selected instruments, so instrument data
            // changes are the only trigger.
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
