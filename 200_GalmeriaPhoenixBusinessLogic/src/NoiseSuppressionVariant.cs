namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The noise suppression variants an instrument may have.
/// </summary>
public enum NoiseSuppressionVariant
{
    Advanced,
    AdvancedGen7,
    AdvancedNext,
    Basic,
    BasicNext,
    ExtraStrong,
    Medium,
    Missing,
    Strong,
}
