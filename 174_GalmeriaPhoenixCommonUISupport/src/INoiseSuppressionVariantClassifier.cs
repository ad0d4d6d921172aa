/*
 * Maps a noise suppression variant to its classification.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface INoiseSuppressionVariantClassifier
{
    NoiseSuppressionVariantClassification Classify(NoiseSuppressionVariant variant);
}
