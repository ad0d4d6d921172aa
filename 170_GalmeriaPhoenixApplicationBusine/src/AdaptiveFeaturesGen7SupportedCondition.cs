/*
 * Exports one shared ICondition with the id IsAdaptiveFeaturesGen7Supported. All of its behaviour
 * comes from NoiseSuppressionVariantSupportedInToolConditionBase, and this class only supplies the
 * two identifier strings.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class AdaptiveFeaturesGen7SupportedCondition : NoiseSuppressionVariantSupportedInToolConditionBase
    {
        /// <summary>
        /// The composition container supplies both dependencies, which are passed to the base
        /// unchanged.
        /// </summary>
        [ImportingConstructor]
        public AdaptiveFeaturesGen7SupportedCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsAdaptiveFeaturesGen7Supported"; }
        }

        protected override string BaseConditionId
        {
            // Kept distinct from Id. The base class reads this string through the override, while
            // Id is the name callers use.
            get { return "IsNoiseSuppressionVariantSupportedInAdaptiveFeaturesGen7"; }
        }
    }
}
