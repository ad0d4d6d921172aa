namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;

/// <summary>
/// Activation outcome of the IMC module, returned by LaunchImcModule.
/// </summary>
public enum ModuleActivationStatus
{
    Deactivated,
    Activated,
    ModuleIsAlreadyRunning,
    ErrorOccurred
}
