/*
 * Decides whether source and target sessions share a noise suppression classification by
 * classifying each session through the injected classification provider and comparing the two
 * results.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Compares the noise suppression version between the source and target
/// </summary>
[Export(new Type[] { typeof(INoiseSuppressionVersionCompatibilityProvider)}, IsSingleton = true)]
public class NoiseSuppressionVersionCompatibilityProvider : INoiseSuppressionVersionCompatibilityProvider
{
    private readonly INoiseSuppressionVariantClassificationProvider variantClassificationProvider;

    [ImportingConstructor]
    public NoiseSuppressionVersionCompatibilityProvider(INoiseSuppressionVariantClassificationProvider variantClassificationProvider)
    {
        this.variantClassificationProvider = variantClassificationProvider;
    }

    /// <inheritdoc />
    public bool AreNoiseSuppressionVersionsCompatible(SessionData sourceSession, SessionData targetSession, out NoiseSuppressionVariantClassification commonClassification)
    {
        // Each call classifies only the first selected instrument of its session.
        NoiseSuppressionVariantClassification sourceClassification = variantClassificationProvider.GetSupportedVariantClassification(sourceSession);
        NoiseSuppressionVariantClassification targetClassification = variantClassificationProvider.GetSupportedVariantClassification(targetSession);

        // Equal classifications are reported as the common one; any mismatch yields false with
        // Fallback, so the out value is always assigned.
        if (sourceClassification == targetClassification)
        {
            commonClassification = sourceClassification;
            return true;
        }

        commonClassification = NoiseSuppressionVariantClassification.Fallback;
        return false;
    }
}
