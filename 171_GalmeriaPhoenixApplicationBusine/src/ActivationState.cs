namespace Galmeria.Phoenix.Application.BusinessTierFacade;

/// <summary>
/// Activated is explicitly 0, so it is the default value of the enum.
/// </summary>
public enum ActivationState
{
    Activated = 0,
    Deactivated
}
