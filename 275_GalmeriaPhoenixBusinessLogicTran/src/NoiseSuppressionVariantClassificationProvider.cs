/*
 * Classifies the noise suppression variant of a session's instrument. The variant is read from the
 * variability model for the first selected instrument and translated by that instrument's
 * generation. It is then classified against data deserialized from the common component
 * configuration document. That data is parsed lazily on the first classification request and
 * reused afterwards by this singleton.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Provides the variant classification of the noise suppression
/// </summary>
[Export(new Type[] { typeof(INoiseSuppressionVariantClassificationProvider)}, IsSingleton = true)]
public class NoiseSuppressionVariantClassificationProvider : INoiseSuppressionVariantClassificationProvider
{
    private readonly IQueryHipcModel hipcModel;
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly IQueryComponentConfiguration componentConfiguration;
    // Built once by CreateClassificationData; Lazy's default mode is thread-safe and, if the
    // factory throws, caches and rethrows that exception on later reads.
    private readonly Lazy<NoiseSuppressionClassificationData> classificationData;

    /// <summary>
    /// An instance of NoiseSuppressionVariantClassificationProvider.
    /// </summary>
    /// <param name="hipcModel"></param>
    /// <param name="variabilityModel"></param>
    /// <param name="componentConfiguration"></param>
    [ImportingConstructor]
    public NoiseSuppressionVariantClassificationProvider(
        IQueryHipcModel hipcModel,
        IQueryVariabilityModel variabilityModel,
        IQueryComponentConfiguration componentConfiguration)
    {
        this.hipcModel = hipcModel;
        this.variabilityModel = variabilityModel;
        this.componentConfiguration = componentConfiguration;
        classificationData = new Lazy<NoiseSuppressionClassificationData>(CreateClassificationData);
    }

    /// <inheritdoc />
    public NoiseSuppressionVariantClassification GetSupportedVariantClassification(SessionData sessionData)
    {
        // Only the first instrument in the selection is used; First throws if the selection is
        // empty.
        var instrumentSelection = sessionData.InstrumentSelection.AsEnumerable().First();
        HearingDeviceConfiguration instrumentConfiguration = instrumentSelection.InstrumentKey.ToHearingDeviceConfiguration();
        NoiseSuppressionVariant variant = instrumentSelection.GetGeneration().GetSupportedNoiseSuppressionVariantFromModelData(
            variabilityModel.GetVariant(instrumentConfiguration, "FVM.NoiseSuppressionControl"));

        // The first access here triggers parsing of the configuration document.
        return classificationData.Value.Classify(variant);
    }

    private NoiseSuppressionClassificationData CreateClassificationData()
        => NoiseSuppressionClassificationDataExtensions.Deserialize(
            componentConfiguration.GetConfigurationDocument("Common", "NoiseSuppressionClassificationData"));
}
