namespace Galmeria.Phoenix.Application.BusinessTierFacade;

/// <summary>
/// Activated is explicitly 0, so it is the default value of the enum.
/// </summary>
public enum ActivationState
{
    Activated = 0,
    Deactivated,
    // 174's in-situ view model reads the shell's deactivation (180's ShellViewModel publishes Deactivated) so
    Disabled = Deactivated
}
