using DryIoc;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;

namespace Syrora.OneApp.Module.RemoteControl.Core;

/// <summary>
/// Registers the remote control core services that exist so far (volume sending and tracking, program tracking).
/// </summary>
public static class RemoteControlCoreComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<IVolumeDispatcher, VolumeDispatcher>(Reuse.Singleton);
        registrator.Register<IVolumeTracker, VolumeTracker>(Reuse.Singleton);
        registrator.Register<IVolumeOperationsExecutingCounter, VolumeOperationsExecutingCounter>(Reuse.Singleton);
        registrator.Register<IVolumeChangeUIDispatcher, VolumeChangeUiDispatcher>(Reuse.Singleton);
        registrator.RegisterMany(new[] { typeof(IProgramTracker), typeof(IAppProgramTracker) }, typeof(ProgramTracker), Reuse.Singleton);
    }
}
