/*
 * Exports one shared ICondition with the id IsNoiseSuppressionAdvancedSupported.
 * NoiseSuppressionVariantSupportedInToolConditionBase does the work, and this class only names
 * itself and its base condition.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class NoiseSuppressionAdvancedSupportedCondition : NoiseSuppressionVariantSupportedInToolConditionBase
    {
        /// <summary>
        /// The composition container supplies both arguments, which are forwarded to the base
        /// without change.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionAdvancedSupportedCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsNoiseSuppressionAdvancedSupported"; }
        }

        protected override string BaseConditionId
        {
            // The base class obtains this string through the override. It names a different
            // condition than Id does, so keep the two in step separately.
            get { return "IsNoiseSuppressionVariantSupportedInOpenSoundNavigator"; }
        }
    }
}
