/*
 * Registers the watch integration services in a DryIoc container: the intent dispatcher and
 * encoder, one handler per request type, and the app state tracker with its trackers. Configure is
 * the entry point and calls the parts in order: handlers first, then state tracking, then the
 * platform step, which registers nothing. Services given Reuse.Singleton share one instance across
 * all resolutions, so any state they keep lasts as long as the container.
 */
using Syrora.OneApp.Module.WatchIntegration.Core.Encoding;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
// using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Providers; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.Volume;
using DryIoc;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;

namespace Syrora.OneApp.Module.WatchIntegration.Core;

public static class WatchIntegrationComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<IWatchIntentDispatcher, WatchIntentDispatcher>();
        registrator.Register<IWatchEncoder, WatchEncoder>();

        // RegisterMany registers this handler under the service types it implements, so the
        // dispatcher can take it as its refresh handler; like the dispatcher, encoder and log
        // handler it gets no reuse argument.
        registrator.RegisterMany<RefreshWatchStateIntentHandler>();
        registrator.Register<IWatchIntentHandler<Logs.AddLogRequest>, Logs.AddLogIntentHandler>();
        registrator.Register<IWatchIntentHandler<ChangeProgramRequest>, ChangeProgramWatchIntentHandler>(Reuse.Singleton);
        registrator.Register<IWatchIntentHandler<ChangeSoundBoosterRequest>, ChangeSoundBoosterWatchIntentHandler>(Reuse.Singleton);
        registrator.Register<IWatchIntentHandler<DisableRemoteMicRequest>, DisableRemoteMicWatchIntentHandler>(Reuse.Singleton);
        // Volume and mute from the watch (the dispatcher) and the volume steps and mute of the Android widget.
        registrator.Register<IWatchIntentHandler<Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume.ChangeVolumeRequest>, ChangeVolumeWatchIntentHandler>(Reuse.Singleton);
        registrator.Register<IWatchIntentHandler<Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume.ChangeMuteRequest>, ChangeMuteWatchIntentHandler>(Reuse.Singleton);
        registrator.Register<IWatchIntentHandler<Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume.ChangeVolumeByOneRequest>, ChangeVolumeByOneWatchIntentHandler>(Reuse.Singleton);

        RegisterAppStateTracking(registrator);
        RegisterPlatformDependencies(registrator);
    }

    private static void RegisterPlatformDependencies(IRegistrator registrator)
    {
        // nothing to register
    }

    private static void RegisterAppStateTracking(IRegistrator registrator)
    {
        // AppStateTracker is a singleton, so every consumer resolves the same tracker instance.
        registrator.Register<IAppStateTracker, AppStateTracker>(Reuse.Singleton);

        //Trackers
        registrator.RegisterMany<VolumeWatchTracker>(Reuse.Singleton);
        // RegisterMany with Reuse.Singleton backs each service type this tracker implements with
        // one shared instance.
        registrator.RegisterMany<WatchRefreshTriggersTracker>(Reuse.Singleton);

        // Specialized trackers
        registrator.Register<IWatchTracker<WatchProgram>, ProgramWatchTracker>(Reuse.Singleton);
        registrator.Register<IWatchTracker<WatchRemoteMic>, RemoteMicWatchTracker>(Reuse.Singleton);
        registrator.Register<IWatchTracker<WatchSoundBooster>, SoundBoosterWatchTracker>(Reuse.Singleton);
        registrator.Register<IWatchTracker<WatchBatteryLevel>, BatteryWatchTracker>(Reuse.Singleton);
        // Unlike the other trackers this one has no Reuse.Singleton, so it takes the container's
        // default reuse and a resolution may get a new instance.
        registrator.Register<IWatchTracker<WatchInstrumentsState>, HearingInstrumentsWatchTracker>();
    }
}
