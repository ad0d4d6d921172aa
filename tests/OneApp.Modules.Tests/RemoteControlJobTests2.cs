using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using DryIoc;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using Syrora.OneApp.Module.RemoteControl.UI;
using HalStreamingDevice = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.StreamingDevice;
using HalStreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;
using ModuleStreamingDevice = Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.StreamingDevice;

namespace OneApp.Modules.Tests;

/// <summary>
/// The remote control jobs through the sound control's view models and sheets as the remote control composition
/// (054 with 053) joins them, on the hearing aids' HAL services as the HAL wrapper (026) reports them.
/// </summary>
public sealed class RemoteControlJobTests2
{
    private static readonly HearingAidProgram General = new(1, "General", ProgramCategory.General, true, false, true, ProgramPresence.Both);
    private static readonly HearingAidProgram Tv = new(2, "TV", ProgramCategory.TelevisionStreamer, false, false, false, ProgramPresence.Both);
    private static readonly HearingAidProgram Tinnitus = new(3, "Tinnitus", ProgramCategory.General, false, true, true, ProgramPresence.Both);

    /// <summary>
    /// Services of parts that cannot run here and that the jobs below do not use: the HAL wrapper's other managers,
    /// the phone's Bluetooth, settings, store link, keyboard and popups (030, Android only), the analytics logger,
    /// the pairing/firmware update entry points. Given as absent services (no instrument, no events).
    /// </summary>
    private static readonly Type[] NotUsedHere =
    {
        typeof(IVolumeManager),
        typeof(IVolumePersistencyManager),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone.IMicrophoneEqualizerManager),
        typeof(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming.IStreamingEqualizerManager),
        typeof(IAuracastSourceParser),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.IBluetoothStateTracker),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission.IBluetoothPermissionSource),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services.ITurnOnBluetoothService),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings.IDeviceSettingsLauncher),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.IKeyboardTracker),
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.MauiPopups.IMauiPopupsService),
        typeof(Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink.IApplicationStoreLinkFacade),
        typeof(Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.IRemoteControlEventLogger),
        typeof(Syrora.OneApp.Module.Contracts.PairingFlow.IPairingFlowFacade),
        typeof(Syrora.OneApp.Module.Contracts.Wfu.IWfuFacade),
    };

    [Fact]
    public async Task ProgramChosenInTheSoundControlReachesTheHearingAidsAndTheToolboxFollowsIt()
    {
        using var aids = new Aids(General, Tv);
        var soundControl = aids.Resolve<SoundControlViewModel>();

        Assert.Equal(new[] { "General", "TV" }, soundControl.SoundControl.Programs.Select(p => p.Name));
        Assert.Equal(1, soundControl.SoundControl.SelectedProgram.Id);
        await Until(() => Features(soundControl).Contains(FeatureType.Mute));
        Assert.Contains(FeatureType.VolumeMergedSplit, Features(soundControl));
        Assert.DoesNotContain(FeatureType.StreamingDevices, Features(soundControl));

        soundControl.ChangeProgramCommand.Execute(Tv);
        await Until(() => soundControl.SoundControl.SelectedProgram?.Id == 2);

        Assert.Equal(new[] { Tv }, aids.Programs.Requests);
        // The TV program streams: the toolbox offers the streaming devices.
        await Until(() => Features(soundControl).Contains(FeatureType.StreamingDevices));
    }

    [Fact]
    public async Task StreamingFromATvMakesTheSliderTheStreamingVolumeAndAnotherBondedDeviceCanBeChosen()
    {
        using var aids = new Aids(Tv, General);
        var tvBox = new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x13 };
        var phone = new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x14 };
        aids.Streaming.Bond(new HalStreamingDevice(Side.Left, tvBox, StreamingDeviceType.Tv, 4), new HalStreamingDevice(Side.Right, tvBox, StreamingDeviceType.Tv, 5),
            new HalStreamingDevice(Side.Left, phone, StreamingDeviceType.RemoteControl, 6), new HalStreamingDevice(Side.Right, phone, StreamingDeviceType.RemoteControl, 7));
        aids.Streaming.Selected.OnNext(new HiData<byte[]>(tvBox, tvBox));
        var volumeSource = aids.Resolve<IVolumeSourceTracker>();
        Assert.Equal(VolumeSource.Main, volumeSource.Current);

        aids.Events.OnNext(new StreamingStateEvent(Side.Left, HalStreamingState.ObleStreaming));
        aids.Events.OnNext(new StreamingStateEvent(Side.Right, HalStreamingState.ObleStreaming));
        Assert.Equal(VolumeSource.Streaming, volumeSource.Current);

        await aids.Resolve<IRemoteControlEntryFlow>().StartStreamingDevicesFlowAsync();
        var devices = Assert.IsType<StreamingDevicesViewModel>(aids.Host.Navigation.Current);
        Assert.Equal(2, devices.StreamingDevices.Count);
        Assert.True(devices.StreamingDevices.Single(d => d.MacAddress.Equals(new PhysicalAddress(tvBox))).IsSelected);

        devices.SelectStreamingDeviceCommand.Execute(devices.StreamingDevices.Single(d => !d.IsSelected));
        await Until(() => aids.Streaming.Requests.Count == 1);

        Assert.Equal((6, 7), (aids.Streaming.Requests[0].Left, aids.Streaming.Requests[0].Right));
        Assert.Equal(phone, aids.Streaming.Requests[0].Mac);
    }

    [Fact]
    public async Task SoundBoosterToolboxButtonOpensTheSheetWhoseSwitchTurnsTheBoosterOnInTheHearingAids()
    {
        using var aids = new Aids(General);
        var reported = new List<bool>();
        using var _ = aids.Resolve<ISoundBoosterTracker>().SoundBoosterChangedObservable.Subscribe(reported.Add);

        await aids.Resolve<ISoundBoosterToolboxHandler>().StartAsync();
        var sheet = Assert.IsType<SoundBoosterViewModel>(aids.Host.Navigation.Current);
        Assert.False(sheet.IsBoosterRequested);
        sheet.ChangeStateCommand.Execute(null);
        await Until(() => sheet.IsBoosterRequested);

        Assert.Equal(new[] { true }, aids.Booster.Requests);
        Assert.Equal(new[] { false, true }, reported);
    }

    [Fact]
    public async Task TinnitusModulationChosenInTheSheetIsSetInTheHearingAidsInATinnitusProgram()
    {
        using var aids = new Aids(Tinnitus);
        Assert.Equal(VolumeSource.Tinnitus, aids.Resolve<IVolumeSourceTracker>().Current);

        await aids.Resolve<BottomSheetFlow>().OpenAsync<TinnitusModulationViewModel>();
        var sheet = Assert.IsType<TinnitusModulationViewModel>(aids.Host.Navigation.Current);
        Assert.Equal(TinnitusModulationType.Tranquil, sheet.SelectedModulation.Type);
        sheet.ToggleModulationCommand.Execute(sheet.Modulations.Single(m => m.Type == TinnitusModulationType.Mild));
        await Until(() => sheet.SelectedModulation.Type == TinnitusModulationType.Mild);

        Assert.Equal(new[] { TinnitusModulationType.Mild }, aids.Modulation.Requests);
    }

    [Fact]
    public async Task RemoteMicrophoneSheetStartsThePhonesMicrophone()
    {
        using var aids = new Aids(General);
        var states = new List<PhoneMicState>();
        using var _ = aids.Resolve<IRemoteMicTracker>().RemoteMicChangedObservable.Subscribe(s => states.Add(s.State));

        await aids.Resolve<IRemoteControlEntryFlow>().StartRemoteMicFlowAsync();
        var sheet = Assert.IsType<RemoteMicrophoneViewModel>(aids.Host.Navigation.Current);
        sheet.ChangeStateCommand.Execute(null);
        await Until(() => sheet.IsTurnOnRequested);

        Assert.True(aids.Microphone.IsActive);
        Assert.Equal(new[] { PhoneMicState.Active }, states);
    }

    [Fact]
    public async Task AuracastBroadcastScannedFromItsQrCodeIsJoinedByTheHearingAids()
    {
        using var aids = new Aids(General);
        var name = Convert.ToBase64String(Encoding.UTF8.GetBytes("Gate 12"));
        var qrText = $"BLUETOOTH:UUID:184F;BN:{name};AT:1;AD:C0A1B2C3D4E5;BI:0A0B0C;AS:2;;";

        await aids.Resolve<IRemoteControlEntryFlow>().StartAuracastFlowAsync();
        var broadcasts = Assert.IsType<AuracastViewModel>(aids.Host.Navigation.Current);
        Assert.Equal(1, aids.Auracast.ScanStarts);
        broadcasts.ScanQrCodeCommand.Execute(null);
        var scanner = Assert.IsType<AuracastQrScanViewModel>(aids.Host.Navigation.Current);
        scanner.BarcodeDetectedCommand!.Execute(qrText);
        var join = Assert.IsType<AuracastJoinViewModel>(aids.Host.Navigation.Current);
        join.JoinCommand.Execute(null);
        await Until(() => aids.Auracast.Joined != null);

        Assert.Equal("Gate 12", aids.Auracast.Joined!.Name);
        Assert.Equal(new byte[] { 0xE5, 0xD4, 0xC3, 0xB2, 0xA1, 0xC0 }, aids.Auracast.Joined.Address);
        Assert.Equal((byte)2, aids.Auracast.Joined.AdvertiserSid);
    }

    private static List<FeatureType> Features(SoundControlViewModel soundControl) =>
        soundControl.SoundControl.ToolboxItems.Select(i => i.FeatureType).ToList();

    private static async Task Until(Func<bool> condition)
    {
        for (var attempt = 0; attempt < 100 && !condition(); attempt++)
            await Task.Delay(20);
        Assert.True(condition());
    }

    /// <summary>A pair of hearing aids (one session) running the given programs, the first one active.</summary>
    private sealed class Aids : IDisposable
    {
        private readonly ConcurrentDictionary<Type, Type> _mappings;

        public Aids(params HearingAidProgram[] programs)
        {
            Host = new AppHost();
            // The app's cloud configuration turns the sound booster on and broadcast audio off.
            Host.Cloud.SetCapability("OneApp", "{\"feature_flags\":{\"SoundBoosterEnabled\":true,\"AuracastEnabled\":false}}");
            Programs = new InstrumentPrograms(programs);
            RemoteControlComposition.Configure(Host.Container);
            Host.Container.RegisterInstance<ISessionStateTracker>(new InstrumentSession(
                new Instrument(Side.Left, "port-L", new Identification("SN-100", 5, 21), new Firmware(new Version(3, 1))),
                new Instrument(Side.Right, "port-R", new Identification("SN-101", 5, 21), new Firmware(new Version(3, 1)))));
            Host.Container.RegisterInstance<IProgramManager>(Programs);
            Host.Container.RegisterInstance<IHiEventNotifier>(Events);
            Host.Container.RegisterInstance<IStreamingDevicesManager>(Streaming);
            Host.Container.RegisterInstance<ISoundBoosterManager>(Booster);
            Host.Container.RegisterInstance<ITinnitusModulationManager>(Modulation);
            Host.Container.RegisterInstance<IRemoteMicrophoneManager>(Microphone);
            Host.Container.RegisterInstance<IAuracastManager>(Auracast);
            Host.Container.RegisterInstance<ICameraInfo>(new GrantedCamera());
            Host.Container.RegisterInstance<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryLevelsTracker>(new InstrumentBatteries(80, 60));
            Host.Container.RegisterInstance<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.IStreamingStateManager>(new InstrumentsNotStreaming());
            foreach (var service in NotUsedHere)
                Host.Container.RegisterInstance(service, AbsentService.Create(service));
            Host.StartServices();
            // The app's configuration is fetched once before the sound control asks for its feature flags.
            Host.Resolve<Syrora.OneApp.Lib.Networking.Contracts.IFeatureToggleService>().IsAuracastEnabled().Wait();
            _mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
                .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        }

        public AppHost Host { get; }

        public InstrumentPrograms Programs { get; }

        public InstrumentEvents Events { get; } = new();

        public InstrumentStreamingDevices Streaming { get; } = new();

        public InstrumentBooster Booster { get; } = new();

        public InstrumentModulation Modulation { get; } = new();

        public PhoneMicrophone Microphone { get; } = new();

        public InstrumentAuracast Auracast { get; } = new();

        public T Resolve<T>() => Host.Resolve<T>();

        public void Dispose()
        {
            // The mappings are process-wide: other tests resolve every registered view model in their own container.
            foreach (var viewModel in _mappings.Where(m => m.Value.Assembly == typeof(RemoteControlComposition).Assembly).Select(m => m.Key).ToList())
                _mappings.TryRemove(viewModel, out _);
            Host.Dispose();
        }
    }

    /// <summary>The hearing aids' programs: a program change is answered by both aids reporting it.</summary>
    private sealed class InstrumentPrograms(IReadOnlyList<HearingAidProgram> programs) : IProgramManager
    {
        private readonly BehaviorSubject<ActivePrograms> _active = new(new ActivePrograms(programs[0], programs[0], Side.Left));

        public List<HearingAidProgram> Requests { get; } = new();

        public IObservable<ActivePrograms> ProgramStream => _active;
        public ActivePrograms CurrentProgram => _active.Value;
        public IObservable<IReadOnlyList<HearingAidProgram>> ProgramListStream => Observable.Return(programs).Concat(Observable.Never<IReadOnlyList<HearingAidProgram>>());
        public IReadOnlyList<HearingAidProgram> CurrentProgramList => programs;

        public Task<bool> SetProgramAsync(HearingAidProgram program)
        {
            Requests.Add(program);
            _active.OnNext(new ActivePrograms(program, program, Side.Right));
            return Task.FromResult(true);
        }
    }

    /// <summary>The events the hearing aids send (streaming state here).</summary>
    private sealed class InstrumentEvents : IHiEventNotifier
    {
        private readonly Subject<HiEvent> _events = new();

        public void OnNext(HiEvent hiEvent) => _events.OnNext(hiEvent);

        public IDisposable Subscribe(IObserver<HiEvent> observer) => _events.Subscribe(observer);
    }

    /// <summary>The streaming devices bonded to the hearing aids, per side with each aid's handle.</summary>
    private sealed class InstrumentStreamingDevices : IStreamingDevicesManager
    {
        private readonly BehaviorSubject<HiData<IReadOnlyList<HalStreamingDevice>>> _known = new(new(Array.Empty<HalStreamingDevice>(), Array.Empty<HalStreamingDevice>()));

        public BehaviorSubject<HiData<byte[]>> Selected { get; } = new(null!);

        public List<(int Left, int Right, byte[] Mac)> Requests { get; } = new();

        public void Bond(params HalStreamingDevice[] devices) =>
            _known.OnNext(new(devices.Where(d => d.Side == Side.Left).ToList(), devices.Where(d => d.Side == Side.Right).ToList()));

        public IObservable<HiData<byte[]>> SelectedDeviceStream => Selected.Where(s => s != null);
        public IObservable<HiData<IReadOnlyList<HalStreamingDevice>>> KnownDevicesStream => _known;
        public HiData<IReadOnlyList<HalStreamingDevice>> CurrentStreamingDevices => _known.Value;

        public Task RemoveBondedStreamingDevice(int? leftHandle, int? rightHandle) => Task.CompletedTask;

        public Task SelectStreamingDeviceAsync(int leftHandle, int rightHandle, byte[] macAddress)
        {
            Requests.Add((leftHandle, rightHandle, macAddress));
            Selected.OnNext(new HiData<byte[]>(macAddress, macAddress));
            return Task.CompletedTask;
        }
    }

    /// <summary>The hearing aids' sound booster (supported, off).</summary>
    private sealed class InstrumentBooster : ISoundBoosterManager
    {
        private readonly BehaviorSubject<bool> _enabled = new(false);

        public List<bool> Requests { get; } = new();

        public IObservable<bool> BoosterEnabledStream => _enabled.Skip(1);
        public bool CurrentState => _enabled.Value;

        public Task<bool> SetBoosterState(bool isEnabled)
        {
            Requests.Add(isEnabled);
            _enabled.OnNext(isEnabled);
            return Task.FromResult(true);
        }

        public bool IsSupported() => true;
    }

    /// <summary>The tinnitus noise modulation of the hearing aids (changeable, Tranquil).</summary>
    private sealed class InstrumentModulation : ITinnitusModulationManager
    {
        private readonly BehaviorSubject<TinnitusModulation> _modulation = new(new TinnitusModulation(true, TinnitusModulationType.Tranquil));

        public List<TinnitusModulationType> Requests { get; } = new();

        public IObservable<TinnitusModulation> ModulationStream => _modulation;
        public TinnitusModulation CurrentModulation => _modulation.Value;

        public Task<bool> SetModulationAsync(TinnitusModulationType modulation)
        {
            Requests.Add(modulation);
            _modulation.OnNext(new TinnitusModulation(true, modulation));
            return Task.FromResult(true);
        }

        public bool IsTurningModulationOffSupported() => true;
    }

    /// <summary>The phone's microphone streamed to the aids (030's is Android/iOS only).</summary>
    private sealed class PhoneMicrophone : IRemoteMicrophoneManager
    {
        private readonly Subject<RemoteMicrophoneState> _state = new();

        public bool IsSupported() => true;
        public bool IsActive { get; private set; }
        public Task<bool> PickRoute() => Task.FromResult(true);

        public Task<RemoteMicError?> Start()
        {
            IsActive = true;
            _state.OnNext(new RemoteMicrophoneState(PhoneMicState.Active));
            return Task.FromResult<RemoteMicError?>(null);
        }

        public bool Stop()
        {
            IsActive = false;
            _state.OnNext(new RemoteMicrophoneState(PhoneMicState.Inactive));
            return true;
        }

        public IObservable<RemoteMicrophoneState> StateChangedObservable => _state;
    }

    /// <summary>The phone's camera permission, granted (030's is Android only).</summary>
    private sealed class GrantedCamera : ICameraInfo
    {
        public Task<bool> IsPermissionGranted() => Task.FromResult(true);
        public Task<bool> RequestPermission() => Task.FromResult(true);
    }
}

/// <summary>The hearing aids' streaming state as the HAL wrapper (026) reports it: connected, streaming nothing.</summary>
internal sealed class InstrumentsNotStreaming : Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.IStreamingStateManager
{
    public IObservable<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.GeneralStreamingState> StreamingStateStream =>
        Observable.Return(CurrentState).Concat(Observable.Never<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.GeneralStreamingState>());

    public Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.GeneralStreamingState CurrentState { get; } =
        new(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.StreamingState.None,
            Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.StreamingState.None, true);
}

/// <summary>The hearing aids' broadcast audio receiver: scanning and joining a source.</summary>
internal sealed class InstrumentAuracast : IAuracastManager
{
    public int ScanStarts { get; private set; }
    public AuracastSource? Joined { get; private set; }

    public AuracastSource? CurrentAuracastSource => Joined;
    public GeneralAuracastState CurrentAuracastState => GeneralAuracastState.None;

    public Task SyncToAuracastSourceAsync(AuracastSource source)
    {
        Joined = source;
        return Task.CompletedTask;
    }

    public Task DisconnectFromAuracastSourceAsync() => Task.CompletedTask;

    public Task StartScanningAsync(Side side)
    {
        ScanStarts++;
        return Task.CompletedTask;
    }

    public Task StopScanningAsync() => Task.CompletedTask;
    public Task ContinueScanningAsync(Side side) => Task.CompletedTask;
    public IObservable<AuracastSource> AuracastSourceStream => Observable.Never<AuracastSource>();
    public IObservable<AuracastSource> SourceAvailableStream => Observable.Never<AuracastSource>();
    public IObservable<GeneralAuracastState> AuracastStateStream => Observable.Never<GeneralAuracastState>();
    public bool IsSupported() => true;
}

/// <summary>The hearing aids' battery levels as the HAL wrapper (026) reports them.</summary>
internal sealed class InstrumentBatteries(int left, int right) : Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.IBatteryLevelsTracker
{
    public HiData<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.BatteryLevel> CurrentLevels { get; } =
        new(new(Percentage.Create(left)!.Value, false), new(Percentage.Create(right)!.Value, false));

    public IDisposable Subscribe(IObserver<HiData<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery.BatteryLevel>> observer) =>
        Observable.Return(CurrentLevels).Subscribe(observer);
}
