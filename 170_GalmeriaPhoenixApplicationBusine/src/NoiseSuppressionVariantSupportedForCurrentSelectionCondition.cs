/*
 * Exports one shared ICondition whose answer depends on a payload. It derives from
 * NoiseSuppressionSupportConditionBase and overrides IsTrue to compare a variant against that
 * payload.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class NoiseSuppressionVariantSupportedForCurrentSelectionCondition : NoiseSuppressionSupportConditionBase
    {
        /// <summary>
        /// The composition container provides both dependencies, and the base class receives them
        /// unchanged.
        /// </summary>
        [ImportingConstructor]
        public NoiseSuppressionVariantSupportedForCurrentSelectionCondition(ConditionSupport conditionSupport, INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
        }

        public override string Id
        {
            get { return "IsNoiseSuppressionVariantSupportedForCurrentSelection"; }
        }

        protected override bool IsTrue(NoiseSuppressionVariant variant, object payload)
        {
            // Returns true only when the payload, cast to NoiseSuppressionVariant, equals the
            // variant passed in. A payload that cannot be cast to that type makes the cast throw
            // instead of returning false.
            return variant == (NoiseSuppressionVariant)payload;
        }
    }
}
