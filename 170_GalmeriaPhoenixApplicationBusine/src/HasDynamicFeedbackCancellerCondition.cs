/*
 * Provides an ICondition that inherits all of its evaluation from
 * FeedbackIndicatorAvailableCondition unchanged, and differs from it only in the Id it reports.
 */
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Published under the ICondition contract rather than under its own class type.
    /// </summary>
    [Export(new[] { typeof(ICondition) }, IsSingleton = true)]
    internal sealed class HasDynamicFeedbackCancellerCondition : FeedbackIndicatorAvailableCondition
    {
        // Both dependencies are passed straight to the base class, and this class adds no state of
        // its own.
        [ImportingConstructor]
        public HasDynamicFeedbackCancellerCondition(ConditionSupport conditionSupport,
                                                    IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport, instrumentSelectionManager)
        {

        }
        #region ICondition Members

        /// <summary>
        /// Gets the id of the condition.
        /// </summary>
        public override string Id
        {
            get
            {
                // This is a fixed literal, so every instance reports the same id whatever services
                // were injected.
                return "HasDynamicFeedbackCanceller";
            }
        }

        #endregion
    }
}
