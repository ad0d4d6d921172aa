/*
 * Registers the remote control core's services with the DryIoc container. Nearly every
 * registration uses Reuse.Singleton, so trackers, flows and dispatchers keep one instance for the
 * container's life and share their state across pages. RegisterMany puts several service types
 * behind one shared instance. The registrations without a reuse argument use DryIoc's default and
 * get a new instance per resolve. Configure has to run on the registrator before any of these
 * types is resolved.
 */
using DryIoc;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone.ConditionController;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.ConditionController;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;
using Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Desync;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox.Items;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core;

/// <summary>
/// Registers the remote control core services (volume, program, streaming, sound booster, remote microphone, equaliser and desync trackers, toolbox entries and their dispatcher, the entry flows, the analytics logger).
/// </summary>
public static class RemoteControlCoreComposition
{
    /// <summary>
    /// Only registers types; nothing is created here, and each implementation's dependencies are
    /// resolved when it is first requested.
    /// </summary>
    public static void Configure(IRegistrator registrator)
    {
        // Volume dispatching, volume tracking, the executing-operations counter and UI dispatch
        // are each one shared instance.
        registrator.Register<IVolumeDispatcher, VolumeDispatcher>(Reuse.Singleton);
        registrator.Register<IVolumeTracker, VolumeTracker>(Reuse.Singleton);
        registrator.Register<IVolumeOperationsExecutingCounter, VolumeOperationsExecutingCounter>(Reuse.Singleton);
        registrator.Register<IVolumeChangeUIDispatcher, VolumeChangeUiDispatcher>(Reuse.Singleton);
        // One ProgramTracker answers both IProgramTracker and IAppProgramTracker, so both views of
        // the programs come from the same object.
        registrator.RegisterMany(new[] { typeof(IProgramTracker), typeof(IAppProgramTracker) }, typeof(ProgramTracker), Reuse.Singleton);
        // Registered by its concrete type as a singleton, so every sheet view model gets the same
        // flow and thus the same navigation tag. This lets CleanupAsync remove all its pages
        // together.
        registrator.Register<BottomSheetFlow>(Reuse.Singleton);
        registrator.Register<IMicEqualizerFlow, MicEqualizerFlow>(Reuse.Singleton);
        registrator.Register<IStreamingEqualizerFlow, StreamingEqualizerFlow>(Reuse.Singleton);
        registrator.Register<IStreamingEqualizerDataRepository, StreamingEqualizerDataRepository>(Reuse.Singleton);
        registrator.Register<IStreamingEqualiserAvailabilityController, StreamingEqualiserAvailabilityController>(Reuse.Singleton);
        registrator.Register<IStreamingStateTracker, StreamingStateTracker>(Reuse.Singleton);
        registrator.Register<IStreamingDesynchronizedTracker, StreamingDesynchronizedTracker>(Reuse.Singleton);
        // ProgramDesynchronizedTracker depends on IProgramTracker, so it gets the ProgramTracker
        // singleton registered above.
        registrator.Register<IProgramDesynchronizedTracker, ProgramDesynchronizedTracker>(Reuse.Singleton);
        registrator.Register<ISoundBoosterTracker, SoundBoosterTracker>(Reuse.Singleton);
        registrator.Register<IRemoteMicTracker, RemoteMicTracker>(Reuse.Singleton);
        // Both band-gains trackers are singletons, but each read of their
        // BandGainsChangedObservable still builds a new chain.
        registrator.Register<IMicrophoneBandGainsTracker, MicrophoneBandGainsTracker>(Reuse.Singleton);
        registrator.Register<IStreamingBandGainsTracker, StreamingBandGainsTracker>(Reuse.Singleton);
        registrator.Register<IVolumeSourceTracker, VolumeSourceTracker>(Reuse.Singleton);
        // One VolumeSplitTracker both tracks and sets the split, so the setter and the tracked
        // state share one object.
        registrator.RegisterMany(new[] { typeof(IVolumeSplitTracker), typeof(IVolumeSplitSetter) }, typeof(VolumeSplitTracker), Reuse.Singleton);
        registrator.Register<ISoundControlReadyTracker, SoundControlReadyTracker>(Reuse.Singleton);
        registrator.Register<IVolumeSliderStateMonitor, VolumeSliderStateMonitor>(Reuse.Singleton);
        registrator.Register<IDesynchronizedFlow, DesynchronizedFlow>(Reuse.Singleton);
        // StreamingDevicesFlow resolves to the same instance whether it is requested by interface
        // or by concrete type.
        registrator.RegisterMany(new[] { typeof(IStreamingDevicesFlow), typeof(StreamingDevicesFlow) }, typeof(StreamingDevicesFlow), Reuse.Singleton);
        registrator.Register<ISoundBoosterAccessingPreferences, SoundBoosterAccessingPreferences>(Reuse.Singleton);
        registrator.Register<ISoundBoosterAvailabilityController, SoundBoosterAvailabilityController>(Reuse.Singleton);
        registrator.Register<ISoundBoosterToolboxHandler, SoundBoosterToolboxHandler>(Reuse.Singleton);
        registrator.Register<IMicrophoneEqualiserAvailabilityController, MicrophoneEqualiserAvailabilityController>(Reuse.Singleton);
        registrator.Register<IAuracastJoinFlow, AuracastJoinFlow>(Reuse.Singleton);
        registrator.Register<IAuracastStateFlow, AuracastStateFlow>(Reuse.Singleton);
        // The Auracast state views resolve their view models from the app.
        registrator.Register<AuracastControlsViewModel>();
        // These Auracast view models get no reuse argument, so each resolve builds a new instance.
        registrator.Register<ReconnectingViewModel>();
        registrator.Register<IAuracastUriConverter, UriConverter>(Reuse.Singleton);
        registrator.Register<IAuracastPasswordProvider, AuracastPasswordProvider>(Reuse.Singleton);
        registrator.Register<IRemoteControlEntryFlow, RemoteControlEntryFlow>(Reuse.Singleton);
        registrator.Register<IToolboxItemsProvider, ToolboxItemsProvider>(Reuse.Singleton);
        // AuracastItem is registered by concrete type only, as one shared toolbox item.
        registrator.Register<AuracastItem>(Reuse.Singleton);
        registrator.Register<IToolboxTracker, ToolboxTracker>(Reuse.Singleton);
        registrator.Register<IToolboxActionDispatcher, ToolboxActionDispatcher>(Reuse.Singleton);
        registrator.Register<IRemoteControlAnalyticsLogger, RemoteControlAnalyticsLogger>(Reuse.Singleton);
        // Four keepers are registered under distinct closed ITriggerSourceKeeper types, so a
        // consumer picks one by the type argument it asks for.
        registrator.Register<ITriggerSourceKeeper<ProgramChangeTriggerSource>, ProgramChangeTriggerKeeper>(Reuse.Singleton);
        registrator.Register<ITriggerSourceKeeper<TriggerSource>, VolumeChangeTriggerKeeper>(Reuse.Singleton);
        registrator.Register<ITriggerSourceKeeper<BoosterChangedTriggerSource>, BoosterChangeTriggerKeeper>(Reuse.Singleton);
        registrator.Register<ITriggerSourceKeeper<MuteTriggerSource>, MuteTriggerKeeper>(Reuse.Singleton);
        registrator.Register<IStreamingService, StreamingService>(Reuse.Singleton);
        // StreamingDevicesTracker serves as both the devices tracker and the name-refresh
        // notifier, so a refresh notice and the tracked devices come from one object.
        registrator.RegisterMany(new[] { typeof(IStreamingDevicesTracker), typeof(IStreamingDevicesNameRefreshNotifier) }, typeof(StreamingDevicesTracker), Reuse.Singleton);
        // StreamingBandGainsService gets the single shared streaming equaliser data repository
        // registered above.
        registrator.Register<IStreamingBandGainsService, StreamingBandGainsService>(Reuse.Singleton);
        registrator.Register<IAppTinnitusPersistencyRepository, AppTinnitusPersistencyRepository>(Reuse.Singleton);
        // Unlike the other services here, the status monitor has no reuse argument, so each
        // resolve gets its own monitor.
        registrator.Register<ISoundControlStatusMonitor, SoundControlStatusMonitor>();
        registrator.Register<IRepetitiveDisconnectionsSubscriber, RepetitiveDisconnectionsSubscriber>(Reuse.Singleton);
        // RepetitiveDisconnectionsLogger is registered as an IAppReadyService. It is a different
        // type from the subscriber above, so the two are different objects.
        registrator.Register<IAppReadyService, RepetitiveDisconnectionsLogger>(Reuse.Singleton);
    }
}
