/*
 * Exports one shared ICondition with the id IsNoiseSuppressionAdvancedNextSupported, deriving from
 * NoiseSuppressionVariantSupportedInToolConditionBase. Only the public Id and the base-condition
 * id string are defined here.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class NoiseSuppressionAdvancedNextSupportedCondition : NoiseSuppressionVariantSupportedInToolConditionBase
    {
        /// <summary>
        /// The composition container fills both parameters, and the base constructor receives them
        /// as they are.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionAdvancedNextSupportedCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsNoiseSuppressionAdvancedNextSupported"; }
        }

        protected override string BaseConditionId
        {
            // Read by the base class through this override. It is separate from Id, which is the
            // name this condition is known by.
            get { return "IsNoiseSuppressionVariantSupportedInMoreSoundIntelligence"; }
        }
    }
}
