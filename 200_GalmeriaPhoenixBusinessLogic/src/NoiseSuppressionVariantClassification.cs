namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The classes the noise suppression variants are grouped in.
/// </summary>
public enum NoiseSuppressionVariantClassification
{
    Advanced,
    Fallback,
    MoreSoundIntelligence,
    OpenSoundNavigator,
    SupportInNoise,
}
