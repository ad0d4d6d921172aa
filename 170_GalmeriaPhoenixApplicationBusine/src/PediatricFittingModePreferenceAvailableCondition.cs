using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Condition indicating if pediatric fitting mode preference should be shown in Event Settings.
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class PediatricFittingModePreferenceAvailableCondition : VariabilityBasedCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PediatricFittingModePreferenceAvailableCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        [ImportingConstructor]
        public PediatricFittingModePreferenceAvailableCondition(
            ConditionSupport conditionSupport)
            : base(conditionSupport)
        {
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsPediatricFittingModePreferenceAvailable";

        /// <summary>
        /// Determines whether the condition is valid regarding brand variability.
        /// </summary>
        /// <returns><c>true</c> if the condition is valid; otherwise, <c>false</c>.</returns>
        protected override bool IsVariantValid()
        {
            // Only the exact Available variant enables the preference; any other variant name, or
            // none, gives false. No instrument selection is consulted.
            return VariabilityModel.GetVariant("FSVM.PediatricFittingMode") == "FSVM.PediatricFittingMode.Available";
        }
    }
}
