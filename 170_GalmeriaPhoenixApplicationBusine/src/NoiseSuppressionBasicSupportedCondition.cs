/*
 * Exports one shared ICondition with the id IsNoiseSuppressionBasicSupported. It reuses
 * NoiseSuppressionVariantSupportedInToolConditionBase and defines only its own Id and the id
 * handed to the base.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class NoiseSuppressionBasicSupportedCondition : NoiseSuppressionVariantSupportedInToolConditionBase
    {
        /// <summary>
        /// The composition container injects both dependencies, and the base class receives them
        /// directly.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionBasicSupportedCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsNoiseSuppressionBasicSupported"; }
        }

        protected override string BaseConditionId
        {
            // The base class reads this override. Its value differs from Id, which is how this
            // condition is identified to callers.
            get { return "IsNoiseSuppressionVariantSupportedInSupportInNoise"; }
        }
    }
}
