using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;
using System.Reflection;
using HearingInstrument.StandIn;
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
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using Syrora.OneApp.Module.RemoteControl.UI;
using Syrora.OneApp.Module.RemoteControl.UI.SoundControl;
using HalStreamingDevice = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.StreamingDevice;
using HalStreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;
using ModuleStreamingDevice = Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.StreamingDevice;

namespace OneApp.Modules.Tests;

/// <summary>
/// The remote control jobs through the sound control's view models and sheets as the remote control composition
/// (054 with 053) joins them, on the HAL wrapper (026) composed as the app composes it, down to the hearing-instrument
/// stand-in (one aid, firmware older than the UTL services: the wrapper drives it through its GATT remote control).
/// </summary>
public sealed partial class RemoteControlJobTests2
{
    internal static readonly (int Id, byte Category, string Label, bool Tinnitus, bool Boostable) General = (0, 1, "General", false, true);
    private static readonly (int Id, byte Category, string Label, bool Tinnitus, bool Boostable) Tv = (2, 10, "TV", false, false);
    private static readonly (int Id, byte Category, string Label, bool Tinnitus, bool Boostable) Tinnitus = (3, 1, "Tinnitus", true, true);

    [Fact]
    public async Task ProgramChosenInTheSoundControlReachesTheHearingAidAndTheToolboxFollowsIt()
    {
        using var aids = new Aids(General, Tv);
        var soundControl = aids.Resolve<SoundControlViewModel>();
        await aids.PairAsync();

        await Until(() => soundControl.SoundControl.Programs.Count == 2);
        Assert.Equal(new[] { "General", "TV" }, soundControl.SoundControl.Programs.Select(p => p.Name));
        await Until(() => soundControl.SoundControl.SelectedProgram?.Id == 0);
        await Until(() => Features(soundControl).Contains(FeatureType.Mute));
        Assert.DoesNotContain(FeatureType.StreamingDevices, Features(soundControl));

        soundControl.ChangeProgramCommand.Execute(aids.Resolve<IProgramManager>().CurrentProgramList.Single(p => p.Name == "TV"));
        await Until(() => soundControl.SoundControl.SelectedProgram?.Id == 2);

        Assert.Equal(2, aids.Instrument.Program);
        // The TV program streams: the toolbox offers the streaming devices.
        await Until(() => Features(soundControl).Contains(FeatureType.StreamingDevices));
    }

    [Fact]
    public async Task VolumeSetOnTheSoundControlSliderReachesTheHearingAidAsOneWrite()
    {
        using var aids = await new Aids(General).PairAsync();
        var writes = new List<byte[]>();
        aids.Phone.Device.Gatt.Writing += (_, characteristic, value) =>
        {
            if (string.Equals(characteristic, HearingInstrumentRemoteControl.MainVolume, StringComparison.OrdinalIgnoreCase))
                writes.Add(value);
        };
        var soundControl = aids.Resolve<SoundControlViewModel>();
        await Until(() => soundControl.SoundControl.Merged.MaximumVolumeRange == 20);

        // The slider sends while it is dragged; only the last value within the throttle window goes out.
        soundControl.SoundControl.Merged.Volume = 12;
        soundControl.ChangeVolumeMergedCommand.Execute(null);
        soundControl.SoundControl.Merged.Volume = 15;
        soundControl.ChangeVolumeMergedCommand.Execute(null);
        await Until(() => writes.Count > 0);
        await Task.Delay(300);

        Assert.Single(writes);
        Assert.Equal((15, false), aids.Instrument.Main);
    }

    [Fact]
    public async Task StreamingFromATvMakesTheSliderTheStreamingVolumeAndAnotherBondedDeviceCanBeChosen()
    {
        var tvBox = new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x13 };
        var phone = new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x14 };
        using var aids = new Aids(Tv, General);
        // Bonded to the aid: a TV box (handle 4) and a remote microphone (handle 6); the TV box was used last.
        aids.Instrument.Bond(4, 3, tvBox);
        aids.Instrument.Bond(6, 2, phone);
        aids.Instrument.Stream(0, tvBox, 4);
        await aids.PairAsync();
        var volumeSource = aids.Resolve<IVolumeSourceTracker>();
        Assert.Equal(VolumeSource.Main, volumeSource.Current);

        // The TV starts sending to the aid.
        aids.Instrument.Stream(2, tvBox, 4);
        await Until(() => volumeSource.Current == VolumeSource.Streaming);

        await aids.Resolve<IRemoteControlEntryFlow>().StartStreamingDevicesFlowAsync();
        var devices = Assert.IsType<StreamingDevicesViewModel>(aids.Host.CurrentViewModel);
        await Until(() => devices.StreamingDevices.Count == 2);
        await Until(() => devices.StreamingDevices.Single(d => d.MacAddress.Equals(new PhysicalAddress(tvBox))).IsSelected);

        devices.SelectStreamingDeviceCommand.Execute(devices.StreamingDevices.Single(d => !d.IsSelected));
        await Until(() => aids.Phone.Device.Gatt.Read(HearingInstrumentRemoteControl.Service, HearingInstrumentRemoteControl.StreamingStatus)[3..9].SequenceEqual(phone));

        Assert.Equal(6, aids.Phone.Device.Gatt.Read(HearingInstrumentRemoteControl.Service, HearingInstrumentRemoteControl.StreamingStatus)[9]);
    }

    [Fact]
    public async Task RenamedStreamingDeviceShowsItsNewNameInTheDevicesList()
    {
        using var aids = new Aids(Tv);
        aids.Instrument.Bond(4, 3, new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x13 });
        await aids.PairAsync();

        await aids.Resolve<IRemoteControlEntryFlow>().StartStreamingDevicesFlowAsync();
        var devices = Assert.IsType<StreamingDevicesViewModel>(aids.Host.CurrentViewModel);
        await Until(() => devices.StreamingDevices.Count == 1);
        devices.EditDeviceCommand.Execute(devices.StreamingDevices.Single());
        var manage = Assert.IsType<ManageDeviceViewModel>(aids.Host.CurrentViewModel);
        manage.DeviceName.Value = "Living room TV";
        manage.SaveNameCommand.Execute(null);

        await Until(() => devices.StreamingDevices.Single().Name == "Living room TV" && aids.Host.CurrentViewModel == devices);
    }

    /// <summary>
    /// The app's rule is three disconnections within a minute: each time the TV's stream to the aid (re)starts counts
    /// (the app's ready services watch it, as the app starts them once it is ready).
    /// </summary>
    [Fact]
    public async Task StreamingThatDropsTwiceWithinTheRuleRaisesTheRepeatedDisconnectionsNotification()
    {
        var tvBox = new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x13 };
        using var aids = new Aids(Tv);
        aids.Instrument.Bond(4, 3, tvBox);
        await aids.PairAsync();
        foreach (var service in aids.Host.Container.ResolveMany<Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices.IAppReadyService>().OrderBy(s => s.Order))
            service.Start();
        var streaming = aids.Resolve<Syrora.OneApp.Module.RemoteControl.Core.Streaming.IStreamingStateTracker>();

        // Streaming (2), searching for the TV again (1), streaming again, ...
        foreach (byte state in new byte[] { 2, 1, 2, 1, 2 })
        {
            aids.Instrument.Stream(state, tvBox, 4);
            await Until(() => streaming.Current.Left == (state == 2 ? HalStreamingState.ObleStreaming : HalStreamingState.ObleSearching));
        }

        var notifications = (Android.App.NotificationManager)aids.Resolve<Android.Content.Context>().GetSystemService(Android.Content.Context.NotificationService);
        await Until(() => notifications.GetActiveNotifications().Any(n =>
            n.Id == Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections.RepetitiveDisconnectionsNotificationModel.RepetitiveDisconnectionsNotificationId.GetHashCode()));
    }

    [Fact]
    public async Task SoundBoosterToolboxButtonOpensTheSheetWhoseSwitchTurnsTheBoosterOnAndOffInTheHearingAid()
    {
        using var aids = await new Aids(General).PairAsync();
        var reported = new List<bool>();
        using var _ = aids.Resolve<ISoundBoosterTracker>().SoundBoosterChangedObservable.Subscribe(reported.Add);

        await aids.Resolve<ISoundBoosterToolboxHandler>().StartAsync();
        var sheet = Assert.IsType<SoundBoosterViewModel>(aids.Host.CurrentViewModel);
        Assert.False(sheet.IsBoosterRequested);
        // The sheet's switch sends its new state.
        await Toggle(sheet.ChangeStateCommand, true);
        await Until(() => sheet.IsBoosterRequested);

        Assert.True(aids.Instrument.Boost);
        Assert.Equal(true, reported.Last());

        await Toggle(sheet.ChangeStateCommand, false);
        await Until(() => !sheet.IsBoosterRequested && !aids.Instrument.Boost);
    }

    /// <summary>
    /// The volume slider follows the tinnitus program; the modulation sheet offers the UTL tinnitus sounds (Tranquil to
    /// Bustling), which the GATT remote control the stand-in speaks does not carry (its sounds are ConstantTone to
    /// PeriodicLowBeep): the modulation is set through the hearing aids' modulation as the wrapper reports it.
    /// </summary>
    [Fact]
    public async Task TinnitusModulationChosenInTheSheetIsSetInTheHearingAidsInATinnitusProgram()
    {
        using var aids = await new Aids(Tinnitus).PairAsync();
        await Until(() => aids.Resolve<IVolumeSourceTracker>().Current == VolumeSource.Tinnitus);
        var modulation = new InstrumentModulation();
        aids.Host.Container.RegisterInstance<ITinnitusModulationManager>(modulation, IfAlreadyRegistered.Replace);

        await aids.Resolve<BottomSheetFlow>().OpenAsync<TinnitusModulationViewModel>();
        var sheet = Assert.IsType<TinnitusModulationViewModel>(aids.Host.CurrentViewModel);
        Assert.Equal(TinnitusModulationType.Tranquil, sheet.SelectedModulation.Type);
        sheet.ToggleModulationCommand.Execute(sheet.Modulations.Single(m => m.Type == TinnitusModulationType.Mild));
        await Until(() => sheet.SelectedModulation.Type == TinnitusModulationType.Mild);

        Assert.Equal(new[] { TinnitusModulationType.Mild }, modulation.Requests);
    }

    [Fact]
    public async Task RemoteMicrophoneSheetStartsAndStopsThePhonesMicrophone()
    {
        using var aids = await new Aids(General).PairAsync();
        var states = new List<PhoneMicState>();
        using var _ = aids.Resolve<IRemoteMicTracker>().RemoteMicChangedObservable.Subscribe(s => states.Add(s.State));

        await aids.Resolve<IRemoteControlEntryFlow>().StartRemoteMicFlowAsync();
        var sheet = Assert.IsType<RemoteMicrophoneViewModel>(aids.Host.CurrentViewModel);
        // The sheet's switch sends its new state.
        await Toggle(sheet.ChangeStateCommand, true);
        await Until(() => sheet.IsTurnOnRequested);

        Assert.True(aids.Microphone.IsActive);
        Assert.Equal(new[] { PhoneMicState.Active }, states);

        await Toggle(sheet.ChangeStateCommand, false);
        await Until(() => !sheet.IsTurnOnRequested && !aids.Microphone.IsActive);
    }

    /// <summary>
    /// Broadcast audio is a UTL service only (the wrapper registers its Auracast commands under UTL); the stand-in
    /// instrument speaks GATT, so the hearing aids' broadcast receiver is given as the wrapper would report it; their
    /// streaming state (nothing streaming) is the wrapper's.
    /// </summary>
    [Fact]
    public async Task AuracastBroadcastScannedFromItsQrCodeIsJoinedByTheHearingAids()
    {
        var auracast = new InstrumentAuracast();
        using var aids = await new Aids(c =>
        {
            c.RegisterInstance<IAuracastManager>(auracast, IfAlreadyRegistered.Replace);
        }, General).PairAsync();
        var name = Convert.ToBase64String(Encoding.UTF8.GetBytes("Gate 12"));
        var qrText = $"BLUETOOTH:UUID:184F;BN:{name};AT:1;AD:C0A1B2C3D4E5;BI:0A0B0C;AS:2;;";

        await aids.Resolve<IRemoteControlEntryFlow>().StartAuracastFlowAsync();
        var broadcasts = Assert.IsType<AuracastViewModel>(aids.Host.CurrentViewModel);
        Assert.Equal(1, auracast.ScanStarts);
        broadcasts.ScanQrCodeCommand.Execute(null);
        var scanner = Assert.IsType<AuracastQrScanViewModel>(aids.Host.CurrentViewModel);
        scanner.BarcodeDetectedCommand!.Execute(qrText);
        var join = Assert.IsType<AuracastJoinViewModel>(aids.Host.CurrentViewModel);
        join.JoinCommand.Execute(null);
        await Until(() => auracast.Joined != null);

        Assert.Equal("Gate 12", auracast.Joined!.Name);
        Assert.Equal(new byte[] { 0xE5, 0xD4, 0xC3, 0xB2, 0xA1, 0xC0 }, auracast.Joined.Address);
        Assert.Equal((byte)2, auracast.Joined.AdvertiserSid);
    }

    /// <summary>
    /// The broadcasts the hearing aids find are listed, each under its own name, also where one name begins another.
    /// </summary>
    [Fact]
    public async Task AuracastBroadcastsFoundByTheHearingAidsAreAllListed()
    {
        var auracast = new InstrumentAuracast();
        using var aids = await new Aids(c => c.RegisterInstance<IAuracastManager>(auracast, IfAlreadyRegistered.Replace), General).PairAsync();
        await aids.Resolve<IRemoteControlEntryFlow>().StartAuracastFlowAsync();
        var broadcasts = Assert.IsType<AuracastViewModel>(aids.Host.CurrentViewModel);

        foreach (var name in new[] { "Gate 2", "Gate" })
            auracast.Found.OnNext(new AuracastSource(name, 1, new byte[6], null, new byte[3], 2, false, new List<AuracastSubgroup>(), null));

        Assert.Equal(new[] { "Gate 2", "Gate" }, broadcasts.AuracastSources.Select(source => source.Name));
    }

    /// <summary>
    /// A tap on the sound control's Auracast tile (its command with the tile's entry) acts through the toolbox dispatcher:
    /// with the aids on no broadcast, it starts the join flow.
    /// </summary>
    [Fact]
    public async Task AuracastTileStartsTheJoinFlowWhileTheAidsAreOnNoBroadcast()
    {
        using var aids = await new Aids(c => c.RegisterInstance<IAuracastManager>(new InstrumentAuracast(), IfAlreadyRegistered.Replace), General).PairAsync();

        aids.Resolve<SoundControlViewModel>().ExecuteFeatureCommand.Execute(aids.Resolve<Syrora.OneApp.Module.RemoteControl.Core.Toolbox.Items.AuracastItem>());

        await Until(() => aids.Host.CurrentViewModel is AuracastViewModel);
    }

    /// <summary>
    /// The toolbox tiles act through the toolbox dispatcher: the sound control's mute tile mutes the hearing aid, the
    /// "more" sheet's mute tile unmutes it. (The GATT aid has no sound booster the wrapper offers: its booster tile is not shown.)
    /// </summary>
    [Fact]
    public async Task MuteTilesOfTheSoundControlAndItsMoreSheetMuteAndUnmuteTheHearingAid()
    {
        using var aids = await new Aids(General).PairAsync();
        var soundControl = AppHost.OnMainThread(() => new SoundControlView());
        await Until(() => Features(soundControl.ViewModel!).Contains(FeatureType.Mute));

        Tap(soundControl, FeatureType.Mute);
        await Until(() => aids.Instrument.Main.Muted);
        soundControl.ViewModel!.OpenToolboxMoreCommand.Execute(null);
        await Until(() => aids.Host.CurrentViewModel is ToolboxMoreViewModel);
        Tap(AppHost.OnMainThread(() => Mopups.Services.MopupService.Instance.PopupStack.Last()), FeatureType.Mute);
        await Until(() => !aids.Instrument.Main.Muted);
    }

    /// <summary>
    /// The sound control offers the "Unmerge" tile for two hearing aids; the stand-in is one aid, so the tile's command
    /// is sent with the tile's entry, as a tap sends it: the sound control's volume sliders split.
    /// </summary>
    [Fact]
    public async Task UnmergeTileSplitsTheVolumeSliders()
    {
        using var aids = await new Aids(General).PairAsync();
        var soundControl = AppHost.OnMainThread(() => new SoundControlView());
        var sliders = AppHost.OnMainThread(() => soundControl.GetVisualTreeDescendants().OfType<Syrora.OneApp.Module.RemoteControl.UI.Volume.VolumeControlsContainer>().Single());
        Assert.False(sliders.IsSplit);

        soundControl.ViewModel!.ExecuteFeatureCommand.Execute(new ToolboxItem(FeatureType.VolumeMergedSplit, "Unmerge"));
        await Until(() => AppHost.OnMainThread(() => sliders.IsSplit));
    }

    [Fact]
    public async Task StreamingEqualiserTileOpensItsSheetWhileTheAidStreamsAndTheBandChangeReachesTheAid()
    {
        var tvBox = new byte[] { 0x00, 0x1A, 0x7D, 0xDA, 0x71, 0x13 };
        using var aids = new Aids(Tv);
        aids.Instrument.Bond(4, 3, tvBox);
        aids.Instrument.Stream(2, tvBox, 4);
        await aids.PairAsync();
        var soundControl = AppHost.OnMainThread(() => new SoundControlView());
        await Until(() => Features(soundControl.ViewModel!).Contains(FeatureType.StreamingEqualiser));

        Tap(soundControl, FeatureType.StreamingEqualiser);
        await Until(() => aids.Host.CurrentViewModel is StreamingEqualizerViewModel);
        var equaliser = (StreamingEqualizerViewModel)aids.Host.CurrentViewModel!;
        equaliser.LowFrequency.Value = 6;
        // The band is sent to the aid and stored (the host is disposed only after both).
        await ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)equaliser.SelectedValueCommand).Execute();
        await Until(() => aids.Instrument.StreamingBandGains[0] != 0);

        Assert.Equal(EqualizerType.Streaming, equaliser.Type);
        // 6 dB is 32 steps of 20·log10(2)/32 dB in the low band; the mid and high bands stay at 0 dB.
        Assert.Equal(new sbyte[] { 32, 0, 0, 0, 0, 0, 0, 0 }, aids.Instrument.StreamingBandGains);
    }

    /// <summary>A tap on the view's toolbox tile of the feature: its button's command with its entry.</summary>
    private static void Tap(Microsoft.Maui.IVisualTreeElement view, FeatureType feature) => AppHost.OnMainThread(() =>
    {
        var tile = view.GetVisualTreeDescendants().OfType<Syrora.OneApp.Lib.UI.VisualLayer.Controls.IconButton>()
            .First(b => b.CommandParameter is ToolboxItem item && item.FeatureType == feature && b.Parent is Microsoft.Maui.Controls.VisualElement { InputTransparent: false });
        tile.Command.Execute(tile.CommandParameter);
        return true;
    });

    /// <summary>
    /// The sheet's switch sends its new state; the toggle ends when the command has run and the sheet's bound switch has
    /// taken the state on the main thread (its Toggled then mirrors it, as a user's next tap comes after it).
    /// </summary>
    private static async Task Toggle(ICommand changeState, bool on)
    {
        await ((ReactiveUI.ReactiveCommand<bool, System.Reactive.Unit>)changeState).Execute(on);
        AppHost.OnMainThread(() => true);
    }

    internal static List<FeatureType> Features(SoundControlViewModel soundControl) =>
        soundControl.SoundControl.ToolboxItems.Select(i => i.FeatureType).ToList();

    internal static async Task Until(Func<bool> condition)
    {
        for (var attempt = 0; attempt < 250 && !condition(); attempt++)
            await Task.Delay(20);
        Assert.True(condition());
    }

    /// <summary>A hearing aid running the given programs (the first one active), paired and activated.</summary>
    internal sealed class Aids : IDisposable
    {
        private readonly ConcurrentDictionary<Type, Type> _mappings;

        public Aids(params (int Id, byte Category, string Label, bool Tinnitus, bool Boostable)[] programs)
            : this(null, programs)
        {
        }

        /// <param name="given">Registers what a job still gets given in place of the wrapper's service.</param>
        public Aids(Action<DryIoc.IContainer> given, params (int Id, byte Category, string Label, bool Tinnitus, bool Boostable)[] programs)
        {
            Host = new AppHost();
            // The app's cloud configuration turns the sound booster on and broadcast audio off.
            Host.Cloud.SetCapability("OneApp", "{\"feature_flags\":{\"SoundBoosterEnabled\":true,\"AuracastEnabled\":false}}");
            Phone = new HearingAidsOnThePhone(Host);
            Instrument = new HearingInstrumentRemoteControl(Phone.Device,
                programs.ToDictionary(p => p.Id, p => (p.Category, p.Label, p.Tinnitus, p.Boostable)),
                mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
            RemoteControlComposition.Configure(Host.Container);
            Host.Container.RegisterInstance<IRemoteMicrophoneManager>(Microphone);
            Host.Container.RegisterInstance<ICameraInfo>(new GrantedCamera(), IfAlreadyRegistered.Replace);
            // The pairing and firmware update modules the remote control starts (pairing's routing leads to troubleshooting).
            Syrora.OneApp.Module.WFU.Core.Composition.WfuCoreComposition.Configure(Host.Container);
            Syrora.OneApp.Module.PairingFlow.Core.PairingFlowCoreComposition.Configure(Host.Container);
            Syrora.OneApp.Module.Troubleshooting.Core.TroubleshootingCoreComposition.Configure(Host.Container);
            Host.Container.RegisterInstance<Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo>(new PhoneLocation());
            given?.Invoke(Host.Container);
            Host.StartServices();
            _mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
                .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        }

        /// <summary>The aid is paired and activated; the app's configuration is fetched (as before the sound control asks for its feature flags).</summary>
        public async Task<Aids> PairAsync()
        {
            await Phone.PairAndActivateAsync();
            await Resolve<Syrora.OneApp.Lib.Networking.Contracts.IFeatureToggleService>().IsAuracastEnabled();
            return this;
        }

        public AppHost Host { get; }

        public HearingAidsOnThePhone Phone { get; }

        public HearingInstrumentRemoteControl Instrument { get; }

        public PhoneMicrophone Microphone { get; } = new();

        public T Resolve<T>() => Host.Resolve<T>();

        public void Dispose()
        {
            // The mappings are process-wide: other tests resolve every registered view model in their own container.
            foreach (var viewModel in _mappings.Where(m => m.Value.Assembly == typeof(RemoteControlComposition).Assembly).Select(m => m.Key).ToList())
                _mappings.TryRemove(viewModel, out _);
            Host.Dispose();
        }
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
    internal sealed class PhoneMicrophone : IRemoteMicrophoneManager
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
    public Subject<AuracastSource> Found { get; } = new();
    public IObservable<AuracastSource> SourceAvailableStream => Found;
    public IObservable<GeneralAuracastState> AuracastStateStream => Observable.Never<GeneralAuracastState>();
    public bool IsSupported() => true;
}
