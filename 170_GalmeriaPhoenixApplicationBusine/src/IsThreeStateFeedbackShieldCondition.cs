using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Condition this true if the trimmer AntiFeedbackFMSwitch has 3 possible values indicating a 3 state switch on SHIELD
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class IsThreeStateFeedbackShieldCondition : ConditionBase
    {
        private readonly ITrimmerManager trimmerManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsThreeStateFeedbackShieldCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        [ImportingConstructor]
        public IsThreeStateFeedbackShieldCondition(
            ConditionSupport conditionSupport,
            ITrimmerManager trimmerManager)
            : base(conditionSupport)
        {
            this.trimmerManager = trimmerManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsThreeStateFeedbackShield";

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
            // With no fitting session there is nothing to query, so the condition stays false.
            if (string.IsNullOrEmpty(sessionId))
            {
                return false;
            }

            // The Side segment is a wildcard, so the query can return the switch for the left
            // side, the right side or both.
            var allInstruments = "SystemPart=HearingInstrument\\Side=*\\Unit=AntiFeedback\\Name=AntiFeedbackFMSwitch";
            var instrumentPaths = trimmerManager.QueryTrimmerPaths(sessionId, allInstruments);

            // No matching trimmer means the instrument has no such switch, so the condition is
            // false rather than calling First() on an empty result.
            if (instrumentPaths.Length == 0)
            {
                return false;
            }

            var trimmers = trimmerManager.GetTrimmers(sessionId, instrumentPaths);
            // Only the first trimmer returned is checked, so when both sides are present the other
            // side's possible values are never compared. The switch counts as three-state only
            // with exactly three possible values; two or four both give false.
            return trimmers.First().PossibleValues.Length == 3;
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Only settings requery events for the current session invalidate this condition;
            // events from other sessions are ignored.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
