/*
 * Wires the remote-control layer into a DryIoc container: Register calls one private method per
 * feature area, and each method maps contract interfaces to wrapper implementations. Most commands
 * come in pairs under one interface, a UTL and a GATT implementation keyed by HearingAidProtocol,
 * so a caller picks the variant for a hearing aid by resolving with that key. Managers, trackers
 * and most workers are singletons, so any state they hold is shared by everything resolved from
 * the same container. Several background workers are added under IRemoteControlWorker, and the
 * order of the calls in Register sets the order in which those workers are registered.
 */
using DryIoc;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Activation;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Nearlink;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Nearlink;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Gatt;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;

/// <summary>
/// Holds no state besides the two keys. Calling Register twice on the same registrator repeats
/// every registration: unkeyed ones are appended again, and keyed ones collide with their existing
/// keys under DryIoc's default duplicate handling.
/// </summary>
public static class Composition
{
    /// <summary>
    /// GATT commands are keyed by HearingAidProtocol.GATT. A new GATT
    /// command must use this constant so it lands under the same key as the existing ones.
    /// </summary>
    private const HearingAidProtocol GattProtocol = HearingAidProtocol.GATT;
    /// <summary>
    /// Key for the UTL variants. Commands registered only under this key, such as the counters,
    /// core-dump, microphone-band and Auracast commands, have no GATT entry, so resolving them with
    /// GattProtocol finds no registration.
    /// </summary>
    private const HearingAidProtocol UtlProtocol = HearingAidProtocol.UTL;

    /// <summary>
    /// Each helper covers one feature area, and the helpers share no state. Their relative order
    /// matters only for services registered more than once without a key, such as
    /// IRemoteControlWorker, whose entries accumulate in call order.
    /// </summary>
    public static void Register(IRegistrator registrator)
    {
        // Runs first, so RemoteControlActivator becomes the first IRemoteControlWorker entry, and
        // each later section appends its workers after it.
        RegisterActivationDependencies(registrator);

        RegisterBatteryDependencies(registrator);

        RegisterCountersDependencies(registrator);

        RegisterCoreDumpsDependencies(registrator);

        RegisterProgramDependencies(registrator);

        RegisterSoundBoosterDependencies(registrator);

        RegisterStreamingDependencies(registrator);

        RegisterVolumeDependencies(registrator);

        RegisterMicrophoneBandsDependencies(registrator);

        RegisterNearlinkDependencies(registrator);

        RegisterUserInterfaceConfiguration(registrator);

        RegisterInfrastructureConfiguration(registrator);

        RegisterTinnitusModulationDependencies(registrator);

        RegisterDataReadingDependencies(registrator);

        RegisterAuracastDependencies(registrator);
    }

    private static void RegisterActivationDependencies(IRegistrator registrator)
    {
        // IRemoteControlWorker receives several more unkeyed registrations further down. Because
        // of that, resolving it as a single instance is ambiguous, and the workers are obtained as
        // a collection.
        registrator.Register<IRemoteControlWorker, RemoteControlActivator>(Reuse.Singleton);

        // The notifier and both event sources are singletons, so every subscriber shares the same
        // event source instances.
        registrator.Register<IHiEventNotifier, HiEventNotifier>(Reuse.Singleton);
        registrator.Register<ILegacyEventSource, LegacyEvents>(Reuse.Singleton);
        registrator.Register<IMfdEventSource, MfdEvents>(Reuse.Singleton);
        // These processors pass no reuse argument, so they follow the container's default reuse.
        // They are not shared the way the event sources above are.
        registrator.Register<IEqualiserCallbackProcessor, EqualiserCallbackProcessor>();
        registrator.Register<IHiStateCallbackProcessor, HiStateCallbackProcessor>();
        registrator.Register<IBatteryCallbackProcessor, BatteryCallbackProcessor>();
        registrator.Register<IAuracastEventProcessor, AuracastEventProcessor>();


        // Activate and deactivate each have one implementation per protocol under a single
        // interface. The key passed at resolution selects UTL or GATT, and there is no unkeyed
        // fallback.
        registrator.Register<IActivateRemoteControlCommand, ActivateUtlRemoteControlCommand>(serviceKey: UtlProtocol);
        registrator.Register<IActivateRemoteControlCommand, ActivateGattRemoteControlCommand>(
            serviceKey: GattProtocol);

        registrator.Register<IDeactivateRemoteControlCommand, DeactivateUtlRemoteControlCommand>(
            serviceKey: UtlProtocol);
        registrator.Register<IDeactivateRemoteControlCommand, DeactivateGattRemoteControlCommand>(
            serviceKey: GattProtocol);
    }

    private static void RegisterBatteryDependencies(IRegistrator registrator)
    {
        // RegisterMany exposes BatteryManager under the service types it implements. With
        // Reuse.Singleton, all of those service types resolve to the same manager instance.
        registrator.RegisterMany<BatteryManager>(Reuse.Singleton);

        registrator.Register<IBatteryLevelsTracker, BatteryLevelsTracker>(Reuse.Singleton);

        registrator.Register<IBatteryTimeTracker, BatteryTimeTracker>(Reuse.Singleton);
        // This polling worker is appended after the activator in the IRemoteControlWorker set.
        registrator.Register<IRemoteControlWorker, BatteryTimePollingWorker>(Reuse.Singleton);

        registrator.Register<IGetBatteryDataCommand, GetBatteryDataGattCommand>(serviceKey: GattProtocol);
        registrator.Register<IGetBatteryDataCommand, GetBatteryDataUtlCommand>(serviceKey: UtlProtocol);

        // The in-charger command exists only under the UTL key. Its listener is unkeyed, so it is
        // resolved without any protocol.
        registrator.Register<ISetInChargerStateCommand, SetInChargerStateCommand>(serviceKey: UtlProtocol);
        registrator.Register<IHisInChargerStateListener, HisInChargerStateListener>();
    }

    private static void RegisterCountersDependencies(IRegistrator registrator)
    {
        // Unlike most managers in this class, CountersManager has no reuse argument and follows
        // the container's default reuse. The dump command it pairs with is UTL-only.
        registrator.Register<ICountersManager, CountersManager>();

        registrator.Register<IGetCountersDumpCommand, GetCountersDumpUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterCoreDumpsDependencies(IRegistrator registrator)
    {
        // The core-dump provider is a singleton, and both of its commands are registered only for
        // UTL.
        registrator.Register<ICoreDumpsProvider, CoreDumpsProvider>(Reuse.Singleton);

        registrator.Register<IGetCoreDumpIdsCommand, GetCoreDumpIdsCommand>(serviceKey: UtlProtocol);
        registrator.Register<IGetCoreDumpsCommand, GetCoreDumpsCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterProgramDependencies(IRegistrator registrator)
    {
        // ProgramManager is shared as one singleton across all of its implemented service types.
        // Its get, state and set commands exist for both protocols.
        registrator.RegisterMany<ProgramManager>(Reuse.Singleton);

        registrator.Register<IGetProgramsCommand, GetProgramsGattCommand>(serviceKey: GattProtocol);
        registrator.Register<IGetProgramsStateCommand, GetProgramsStateGattCommand>(serviceKey: GattProtocol);
        registrator.Register<ISetProgramCommand, SetProgramGattCommand>(serviceKey: GattProtocol);

        // This registration binds the storage IRepository contract for CachedHearingAidProgramList
        // to the adapter. It is unkeyed, so it is resolved without a protocol key.
        registrator
           .Register<IRepository<CachedHearingAidProgramList>, ProgramListRepositoryAdapter>();

        registrator.Register<IGetProgramsCommand, GetProgramsUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<IGetProgramsStateCommand, GetProgramsStateUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetProgramCommand, SetProgramUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterSoundBoosterDependencies(IRegistrator registrator)
    {
        registrator.RegisterMany<SoundBoosterManager>(Reuse.Singleton);

        registrator.Register<IGetNoiseSuppressionBoostCommand, GetNoiseSuppressionBoostGattCommand>(
            serviceKey: GattProtocol);
        registrator.Register<ISetNoiseSuppressionBoostCommand, SetNoiseSuppressionBoostGattCommand>(
            serviceKey: GattProtocol);

        registrator.Register<IGetNoiseSuppressionBoostCommand, GetNoiseSuppressionBoostUtlCommand>(
            serviceKey: UtlProtocol);
        registrator.Register<ISetNoiseSuppressionBoostCommand, SetNoiseSuppressionBoostUtlCommand>(
            serviceKey: UtlProtocol);
    }

    /// <summary>
    /// Streaming is split into bands, devices, state, quality and LE audio. Each sub-method
    /// registers its own services independently of the others.
    /// </summary>
    private static void RegisterStreamingDependencies(IRegistrator registrator)
    {
        RegisterStreamingBandsDependencies(registrator);
        RegisterStreamingDevicesDependencies(registrator);
        RegisterStreamingStateDependencies(registrator);
        RegisterStreamingQualityDependencies(registrator);
        RegisterLeAudio(registrator);
    }

    private static void RegisterStreamingBandsDependencies(IRegistrator registrator)
    {
        // StreamingEqualizerManager is registered only under its interface, not through
        // RegisterMany, so its concrete type and any other interfaces it has are not exposed as
        // services.
        registrator.Register<IStreamingEqualizerManager, StreamingEqualizerManager>(Reuse.Singleton);

        registrator.Register<IGetStreamingBandGainsCommand, GetStreamingBandGainsGattCommand>(
            serviceKey: GattProtocol);
        registrator.Register<ISetStreamingBandGainsCommand, SetStreamingBandGainsGattCommand>(
            serviceKey: GattProtocol);

        registrator.Register<IGetStreamingBandGainsCommand, GetStreamingBandGainsUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetStreamingBandGainsCommand, SetStreamingBandGainsUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterMicrophoneBandsDependencies(IRegistrator registrator)
    {
        // Microphone band gains are registered from Register rather than from the streaming group,
        // and only UTL commands exist for them.
        registrator.RegisterMany<MicrophoneEqualizerManager>(Reuse.Singleton);

        registrator.Register<IGetMicrophoneBandGainsCommand, GetMicrophoneBandGainsUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetMicrophoneBandGainsCommand, SetMicrophoneBandGainsUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterStreamingDevicesDependencies(IRegistrator registrator)
    {
        registrator.RegisterMany<StreamingDevicesManager>(Reuse.Singleton);

        // These two commands carry no key, so each has a single registration. They must be
        // resolved without a serviceKey, because a lookup with a protocol key does not match an
        // unkeyed registration.
        registrator.Register<IGetStreamingDevicesCommand, GetStreamingDevicesCommonCommand>();
        registrator.Register<IRemoveBondedDeviceCommand, RemoveBondedDeviceCommonCommand>();
        registrator.Register<IGetLastStreamingDeviceCommand, GetLastStreamingDeviceGattCommand>(
            serviceKey: GattProtocol);
        // Device selection and last-device lookup have one implementation per protocol, unlike the
        // common commands above.
        registrator.Register<ISelectStreamingDeviceCommand, SelectStreamingDeviceGattCommand>(serviceKey: GattProtocol);

        registrator.Register<ISelectStreamingDeviceCommand, SelectStreamingDeviceUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<IGetLastStreamingDeviceCommand, GetLastStreamingDeviceUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterStreamingStateDependencies(IRegistrator registrator)
    {
        registrator.RegisterMany<StreamingStateManager>(Reuse.Singleton);

        // StreamingStateManager is a RegisterMany singleton. Its single state query has a GATT
        // variant here and a UTL variant two lines below.
        registrator.Register<IGetStreamingStateCommand, GetStreamingStateGattCommand>(serviceKey: GattProtocol);

        registrator.Register<IGetStreamingStateCommand, GetStreamingStateUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterStreamingQualityDependencies(IRegistrator registrator)
    {
        // The quality tracker is a singleton fed by a UTL-only command, so no GATT quality query
        // is registered.
        registrator.Register<IStreamingQualityTracker, StreamingQualityTracker>(Reuse.Singleton);
        registrator.Register<IGetStreamingQualityCommand, GetStreamingQualityUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterLeAudio(IRegistrator registrator)
    {
        // The LE audio manager is the only registration in this group, with no protocol-keyed
        // commands alongside it.
        registrator.Register<ILeAudioStreamingManager, LeAudioStreamingManager>(Reuse.Singleton);
    }

    private static void RegisterVolumeDependencies(IRegistrator registrator)
    {
        // VolumeManager and VolumePersistencyManager are each registered through RegisterMany as
        // separate singletons.
        registrator.RegisterMany<VolumeManager>(Reuse.Singleton);

        registrator.RegisterMany<VolumePersistencyManager>(Reuse.Singleton);

        // This worker is appended to the IRemoteControlWorker set after the battery polling
        // worker.
        registrator.Register<IRemoteControlWorker, RefreshVolumeOnPersistencyDisabledWorker>(Reuse.Singleton);

        registrator.Register<IGetVolumeDataCommand, GetVolumeDataGattCommand>(serviceKey: GattProtocol);
        registrator.Register<IGetStreamingVolumeDataCommand, GetStreamingVolumeDataGattCommand>(
            serviceKey: GattProtocol);
        // Reading volume, reading streaming volume and sending volume exist for both protocols.
        registrator.Register<ISendVolumeCommand, SendVolumeGattCommand>(serviceKey: GattProtocol);

        registrator.Register<IGetVolumeDataCommand, GetVolumeDataUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISendVolumeCommand, SendVolumeUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<IGetStreamingVolumeDataCommand, GetStreamingVolumeDataUtlCommand>(serviceKey: UtlProtocol);
        // The persistency get and set commands are registered only under UTL.
        registrator.Register<IGetVolumePersistencyCommand, GetVolumePersistencyUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetVolumePersistencyCommand, SetVolumePersistencyUtlCommand>(serviceKey: UtlProtocol);
    }

    private static void RegisterNearlinkDependencies(IRegistrator registrator)
    {
        // The companion-status command is UTL-only. NearlinkStatusProvider has no reuse argument,
        // so it follows the container's default reuse.
        registrator.Register<IGetCompanionStatusCommand, GetCompanionStatusUtlCommand>(serviceKey: UtlProtocol);

        registrator.Register<INearlinkStatusProvider, NearlinkStatusProvider>();
    }

    private static void RegisterUserInterfaceConfiguration(IRegistrator registrator)
    {
        // The configuration get and set commands are UTL-only. The controller uses default reuse,
        // while the control manager is a singleton, so any state the manager holds is shared.
        registrator.Register<IGetConfigurationCommand, GetConfigurationCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetConfigurationCommand, SetConfigurationCommand>(serviceKey: UtlProtocol);
        registrator.Register<IUserInterfaceController, UserInterfaceController>();
        registrator.Register<IUserInterfaceControlManager, UserInterfaceControlManager>(Reuse.Singleton);
    }

    private static void RegisterInfrastructureConfiguration(IRegistrator registrator)
    {
        // UtlSupportController is a singleton. Its storage adapter and migration worker are
        // registered against the storage-layer contracts IRepository of UtlSupportStoreable and
        // IMigrationWorker.
        registrator.Register<IUtlSupportController, UtlSupportController>(Reuse.Singleton);
        registrator.Register<IRepository<UtlSupportStoreable>, UtlSupportRepositoryAdapter>();
        registrator.Register<IMigrationWorker, UtlSupportMigrationWorker>();
    }

    private static void RegisterTinnitusModulationDependencies(IRegistrator registrator)
    {
        // Tinnitus modulation has get and set commands for both protocols, keyed the same way as
        // the other paired commands.
        registrator.Register<IGetTinnitusModulationCommand, GetTinnitusModulationUtlCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetTinnitusModulationCommand, SetTinnitusModulationUtlCommand>(serviceKey: UtlProtocol);

        registrator.Register<IGetTinnitusModulationCommand, GetTinnitusModulationGattCommand>(serviceKey: GattProtocol);
        registrator.Register<ISetTinnitusModulationCommand, SetTinnitusModulationGattCommand>(serviceKey: GattProtocol);

        // The refresh worker is appended to the IRemoteControlWorker set after the volume worker.
        registrator.Register<IRemoteControlWorker, RefreshTinnitusModulationWorker>(Reuse.Singleton);

        // TinnitusModulationManager is registered after the commands and the worker. Registration
        // order does not affect how singletons are resolved, only the order of appended collection
        // entries.
        registrator.RegisterMany<TinnitusModulationManager>(Reuse.Singleton);
    }

    private static void RegisterDataReadingDependencies(IRegistrator registrator)
    {
        // HiDataReadingCoordinator is registered only as an IRemoteControlWorker singleton, not
        // under any interface of its own.
        registrator.Register<IRemoteControlWorker, HiDataReadingCoordinator>(Reuse.Singleton);
    }

    private static void RegisterAuracastDependencies(IRegistrator registrator)
    {
        // AuracastManager is a RegisterMany singleton. All four of its commands are registered
        // only under the UTL key.
        registrator.RegisterMany<AuracastManager>(Reuse.Singleton);

        registrator.Register<ISetActiveAuracastSourceCommand, SetActiveAuracastSourceCommand>(serviceKey: UtlProtocol);
        registrator.Register<IGetActiveAuracastSourceCommand, GetActiveAuracastSourceCommand>(serviceKey: UtlProtocol);
        registrator.Register<IGetAuracastSourceByIndexCommand, GetAuracastSourceByIndexCommand>(serviceKey: UtlProtocol);
        registrator.Register<ISetAuracastScanningStateCommand, SetAuracastScanningStateCommand>(serviceKey: UtlProtocol);

        // The LTV encoding and the source parser are unkeyed and use the container's default
        // reuse.
        registrator.Register<ILtvEncoding, LtvEncoding>();

        // This worker is appended last in the IRemoteControlWorker set. Unlike the other workers,
        // it passes no Reuse.Singleton, so it follows the container's default reuse.
        registrator.Register<IRemoteControlWorker, RefreshAuracastSourceWorker>();

        registrator.Register<IAuracastSourceParser, AuracastSourceParser>();
    }
}
