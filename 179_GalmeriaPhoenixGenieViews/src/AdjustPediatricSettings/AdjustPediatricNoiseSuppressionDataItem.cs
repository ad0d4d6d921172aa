/*
 * Variant of the pediatric row for NoiseSuppression trimmers. It asks INoiseSuppressionSupport for
 * the header and value resource keys instead of composing them itself, and leaves the base
 * Initialize flow unchanged.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
    public class AdjustPediatricNoiseSuppressionDataItem : AdjustPediatricDataItem
    {
        private readonly INoiseSuppressionSupport noiseSuppressionSupport;

        /// <summary>
        /// Defaults to true when the caller omits it; the module passes the result of
        /// IsSelectedHiGenerationOrLater for version 7.0.
        /// </summary>
        private bool IsGen7OrHigher { get; }

        public AdjustPediatricNoiseSuppressionDataItem(SuggestedPediatricDefaultSetting suggestedPediatricDefaultSetting, IPhoenixStringResolver stringResolver, IProgramInfoProvider programInfoProvider, INoiseSuppressionSupport noiseSuppressionSupport, bool isGen7OrHigher = true)
            : base(suggestedPediatricDefaultSetting, stringResolver, programInfoProvider)
        {
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            IsGen7OrHigher = isGen7OrHigher;
        }

        protected override string GetHeaderResourceKey()
        {
            var headerKey = this.noiseSuppressionSupport.GetVariantBasedNoiseSuppressionLabelKey(KeyPrefix, Name, "Header.Format(Program)");
            // Only an exact, case-sensitive match of the
            // BeamFormerAndNoiseReductionTransition.Next header key is swapped for its
            // Header.FromGen7.Format counterpart. Any other key from the support service passes
            // through unchanged.
            if (IsGen7OrHigher && headerKey == "String.PediatricSettings.Features.BeamFormerAndNoiseReductionTransition.Next.Header.Format(Program)")
            {
                headerKey = headerKey.Replace("Header.Format", "Header.FromGen7.Format");
            }

            return headerKey;
        }

        protected override string GetValueResourceKey(string value)
        {
            return noiseSuppressionSupport.GetVariantBasedNoiseSuppressionLabelKey(KeyPrefix, Name, $@"{value}.Label");
        }
    }
}
