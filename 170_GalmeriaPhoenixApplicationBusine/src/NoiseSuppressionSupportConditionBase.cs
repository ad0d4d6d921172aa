using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Base condition to check if noise suppression is supported for an instrument.
    /// Notice that is assumed that there is only one possible supported NRT per instrument.
    /// </summary>
    internal abstract class NoiseSuppressionSupportConditionBase : ConditionBase
    {
        private readonly INoiseSuppressionVariantSupport noiseSuppressionVariantSupport;
        /// <summary>
        /// Holds the supported variant between evaluations. Null means either not yet fetched or no
        /// variant supported; in both cases the service is asked again on the next call.
        /// </summary>
        private NoiseSuppressionVariant? cachedVariantValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseSuppressionSupportConditionBase"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="noiseSuppressionVariantSupport">Service providing information about supported noise suppression variant.</param>
        public NoiseSuppressionSupportConditionBase(
            ConditionSupport conditionSupport,
            INoiseSuppressionVariantSupport noiseSuppressionVariantSupport)
            : base(conditionSupport)
        {
            this.noiseSuppressionVariantSupport = noiseSuppressionVariantSupport;
        }

        /// <summary>
        /// Determines if the condition is true; defined in derived classes.
        /// </summary>
        /// <param name="payload">The context object. This defines the fitting session, and possibly other things.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected sealed override bool IsTrue(object payload)
        {
            if (cachedVariantValue == null)
            {
                // The service is asked at most once per cache lifetime while it returns a value; a
                // null result is never cached, so it is fetched again each time.
                cachedVariantValue = noiseSuppressionVariantSupport.GetSupportedNoiseSuppressionVariant(Context().FittingSessionId);
            }

            // With no supported variant the condition is false without calling the variant-based
            // check.
            return cachedVariantValue.HasValue && IsTrue(cachedVariantValue.Value, payload);
        }

        /// <summary>
        /// Determines whether condition is true based on noise suppression variant.
        /// </summary>
        /// <param name="variant">The noise suppression variant supported by the instrument.</param>
        /// <param name="payload">The context object.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected abstract bool IsTrue(NoiseSuppressionVariant variant, object payload);

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected sealed override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Sealed so every derived condition shares this trigger; an instrument data change
            // clears the cached variant through ClearCache.
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }

        /// <summary>
        /// Resets cached condition value.
        /// </summary>
        protected sealed override void ClearCache()
        {
            base.ClearCache();
            // The cleared variant makes the next evaluation fetch it again, so a changed
            // instrument is reflected.
            this.cachedVariantValue = null;
        }
    }
}
