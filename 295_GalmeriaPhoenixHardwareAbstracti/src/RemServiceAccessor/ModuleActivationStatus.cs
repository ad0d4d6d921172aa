namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;

/// <summary>
/// Activation outcome of the IMC module, returned by LaunchImcModule.
/// </summary>
public enum ModuleActivationStatus
{
    Deactivated,
    Activated,
    ModuleIsAlreadyRunning,
    ErrorOccurred,
    AlreadyRunning = ModuleIsAlreadyRunning,
    MODULE_ALREADY_RUNNING = ModuleIsAlreadyRunning,
    Error = ErrorOccurred,
    MODULE_ERRORED = ErrorOccurred,
    ActivationError = 4,
    AlreadyActive = 5,
    MODULE_ACTIVE_ALREADY = AlreadyActive,
    // The names the bootstrapper's OfficeToRemAdapter returns for a launched / an already running IMC module.
    Success = 200,
    AlreadyBlocked = 201
}
