namespace Galmeria.Phoenix.Application.BusinessTierFacade;

/// <summary>
/// Values of the noise-suppression management trimmer, compared by name with the trimmer's value.
/// </summary>
public enum NoiseSuppressionManagementValue
{
    Off,
    On,
}
