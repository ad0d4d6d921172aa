/*
 * Contract for starting and stopping an external module. Initialization reports a module name and
 * a success flag.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public class NoahModuleInitializationResults
{
    public string ModuleName { get; set; }
    public bool Success { get; set; }
}

public interface INoahModuleAccessor
{
    NoahModuleInitializationResults TryInitialize(int moduleId);
    /// <summary>
    /// Returns a ModuleActivationStatus that tells a launch apart from an already running module or
    /// an error.
    /// </summary>
    RemServiceAccessor.ModuleActivationStatus LaunchImcModule(object clientCallbackObject);
    void CloseImcModule();
}
