/*
 * Answers noise suppression availability questions and sorts NoiseSuppressionVariantClassification
 * values into support-in-noise, OpenSound Navigator and more sound intelligence groups. It also
 * builds a variant-based label resource key.
 */
namespace Galmeria.Phoenix.GenieViews
{
    using BusinessLogic;

    public interface INoiseSuppressionSupport
    {
        bool IsSupportInNoiseAvailable();

        bool IsMoreSoundIntelligenceAvailable();

        /// <summary>
        /// Sfa-based more sound intelligence
        /// </summary>
        bool IsSfaMoreSorrundIntelligenceAvailable();

        /// <summary>
        /// resourceKeySuffix defaults to null, so callers may pass only a prefix and a trimmer
        /// name.
        /// </summary>
        string GetVariantBasedNoiseSuppressionLabelKey(string resourceKeyPrefix, string trimmerName, string resourceKeySuffix = null);

        bool IsVariantClassificationForSupportInNoise(NoiseSuppressionVariantClassification classification);

        bool IsVariantClassificationForOpenSoundNavigator(NoiseSuppressionVariantClassification classification);

        bool IsVariantClassificationForMoreSoundIntelligence(NoiseSuppressionVariantClassification classification);
    }
}
