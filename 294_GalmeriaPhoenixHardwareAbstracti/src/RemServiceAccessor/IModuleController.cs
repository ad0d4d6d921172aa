/*
 * Activates a module from a launch configuration and exposes its IRemService. It deactivates a
 * module by id and is disposable.
 */
using System;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor
{
    public interface IModuleController : IDisposable
    {
        ModuleActivationStatus Activate(RemLaunchConfiguration remLaunchConfiguration);

        IRemService RemService { get; }

        bool Deactivate(string remModuleId);
    }
}
