/*
 * Exports one shared ICondition with the id IsAdaptiveFeaturesNextSupported, built on
 * NoiseSuppressionVariantSupportedInToolConditionBase. Beyond the constructor, it contributes only
 * the public Id and the base-condition id strings.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class AdaptiveFeaturesNextSupportedCondition : NoiseSuppressionVariantSupportedInToolConditionBase
    {
        /// <summary>
        /// Both arguments come from the composition container and are forwarded to the base
        /// constructor.
        /// </summary>
        [ImportingConstructor]
        public AdaptiveFeaturesNextSupportedCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsAdaptiveFeaturesNextSupported"; }
        }

        protected override string BaseConditionId
        {
            // The base class gets this string through the override. Changing it alters what the
            // base works with, not the public Id.
            get { return "IsNoiseSuppressionVariantSupportedInAdaptiveFeaturesNext"; }
        }
    }
}
