/*
 * Exports one shared ICondition with the id IsNoiseSuppressionAdvancedNextGen7Supported. The class
 * adds nothing to NoiseSuppressionVariantSupportedInToolConditionBase except its public Id and the
 * base-condition id string.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class NoiseSuppressionAdvancedNextGen7SupportedCondition : NoiseSuppressionVariantSupportedInToolConditionBase
    {
        /// <summary>
        /// The composition container injects both dependencies, and they reach the base class
        /// unchanged.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionAdvancedNextGen7SupportedCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsNoiseSuppressionAdvancedNextGen7Supported"; }
        }

        protected override string BaseConditionId
        {
            // This id names the base condition for the base class to use. Its suffix differs from
            // this condition's Id, so the two strings must be edited independently.
            get { return "IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence2"; }
        }
    }
}
