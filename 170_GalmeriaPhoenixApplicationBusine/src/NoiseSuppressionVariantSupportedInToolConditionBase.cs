using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Base condition to determine whether given noise suppression variant
    /// belongs to supported list for particular noise suppression tool.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.Application.BusinessTierFacade.NoiseSuppressionSupportConditionBase" />
    internal abstract class NoiseSuppressionVariantSupportedInToolConditionBase : NoiseSuppressionSupportConditionBase
    {
        private readonly Lazy<Func<object, bool>> baseCondition;

        /// <summary>
        /// Gets the identifier of condition to use as base for checking if given noise suppression variant is valid.
        /// </summary>
        /// <value>The identifier of condition to use as base for checking if given noise suppression variant is valid.</value>
        protected abstract string BaseConditionId { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseSuppressionVariantSupportedInToolConditionBase"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="noiseSuppressionVariantSupport">Service providing information about supported noise suppression variant.</param>
        public NoiseSuppressionVariantSupportedInToolConditionBase(
            ConditionSupport conditionSupport,
            INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport, noiseSuppressionVariantSupport)
        {
            // The base condition is resolved from the catalog on first use rather than in the
            // constructor, so the lookup does not depend on when the other conditions were
            // registered.
            baseCondition = new Lazy<Func<object, bool>>(() => GetBaseCondition(conditionSupport.Catalog));
        }

        /// <summary>
        /// Determines whether condition is true based on noise suppression variant.
        /// </summary>
        /// <param name="variant">The noise suppression variant supported by the instrument.</param>
        /// <param name="payload">The context object.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected sealed override bool IsTrue(NoiseSuppressionVariant variant, object payload)
        {
            // The variant itself is passed as the payload of the base condition; the original
            // payload is not forwarded.
            return baseCondition.Value(variant);
        }

        private Func<object, bool> GetBaseCondition(IConditionCatalog conditionCatalog)
        {
            var condition = conditionCatalog.GetCondition(BaseConditionId);
            if (condition == null)
            {
                // A missing base condition is a configuration error, so evaluation throws instead
                // of returning false. Because Lazy caches the exception, every later evaluation
                // throws it too.
                throw new InvalidOperationException($"Condition {BaseConditionId} is not defined. Check if the condition is registered for this brand.");
            }

            return condition;
        }
    }
}
