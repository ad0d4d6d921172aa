/*
 * Converts notifications from the MfD service manager into typed, per-port observable streams for
 * program selection, available programs, volume level and range, mute, tinnitus modulation, sound
 * booster state and equaliser band gains. Battery, streaming and Auracast streams come straight
 * from their processors. SubscribeToEvents must be called before any notification is seen. Once
 * the manager reports activation, a session-state subscription caches the compatible services of
 * the connected side. EventReceived uses that cache to pick a service by name and runs the handler
 * for its type. Notifications that arrive before a service list is cached are dropped.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

[ExcludeFromCodeCoverage(Justification = "Caller safe event-flow; same as legacy impl")]
public sealed class MfdEvents : IMfdEventSource, IHalEventAggregator
{
    /// <summary>
    /// Each subject is pushed by the handlers below and exposed through AsObservable, so consumers
    /// can subscribe but cannot push values themselves. Subjects do not replay, so a subscriber
    /// added late misses earlier values.
    /// </summary>
    private readonly Subject<HalSelectedProgram> _programSubject = new();
    private readonly Subject<HalAvailablePrograms> _availableProgramsSubject = new();
    private readonly Subject<HalVolumeLevel> _volumeLevelSubject = new();
    private readonly Subject<HalMuteState> _muteSubject = new();
    private readonly Subject<HalTinnitusModulation> _modulationSubject = new();
    private readonly Subject<HalVolumeRanges> _volumeRangesSubject = new();
    /// <summary>
    /// The three sound booster subjects are separate so the combined stream can hold the latest
    /// state of each feature and AND them together.
    /// </summary>
    private readonly Subject<HalSoundBoosterState> _noiseSuppressionSubject = new();
    private readonly Subject<HalSoundBoosterState> _directionalitySubject = new();
    private readonly Subject<HalSoundBoosterState> _targetLossSubject = new();
    /// <summary>
    /// The band-gain subjects are not pushed in this class; they are handed to the equaliser
    /// processor, which calls OnNext on them.
    /// </summary>
    private readonly Subject<HalStreamingBandGainsState> _streamingBandGainsSubject = new();
    private readonly Subject<HalMicrophoneBandGainsState> _microphoneBandGainsSubject = new();

    private readonly ISessionStateTracker _sessionStateTracker;
    /// <summary>
    /// Non-null while the manager is activated; it is disposed and cleared on any other activation
    /// state, so the next activation subscribes again.
    /// </summary>
    private IDisposable? _currentServicesSubscription;
    /// <summary>
    /// Written by the session-state subscription and read by EventReceived; it stays null until the
    /// first activated status arrives.
    /// </summary>
    private IReadOnlyList<UtlService>? _currentUtlServices;
    private readonly IEqualiserCallbackProcessor _equaliserCallbackProcessor;
    private readonly IHiStateCallbackProcessor _hiStateCallbackProcessor;
    private readonly IBatteryCallbackProcessor _batteryCallbackProcessor;
    private readonly IMfDServiceManager _mfDServiceManager;
    private readonly Lazy<Action> _eventSubscribe;
    private readonly IAuracastEventProcessor _auracastEventProcessor;

    public MfdEvents(IMfDServiceManager mfDServiceManager,
        ISessionStateTracker sessionStateTracker,
        IEqualiserCallbackProcessor equaliserCallbackProcessor,
        IHiStateCallbackProcessor hiStateCallbackProcessor,
        IBatteryCallbackProcessor batteryCallbackProcessor,
        IAuracastEventProcessor auracastEventProcessor)
    {
        _mfDServiceManager = mfDServiceManager;
        _hiStateCallbackProcessor = hiStateCallbackProcessor;
        _sessionStateTracker = sessionStateTracker;
        _equaliserCallbackProcessor = equaliserCallbackProcessor;
        _batteryCallbackProcessor = batteryCallbackProcessor;
        _auracastEventProcessor = auracastEventProcessor;

        // The factory returns the method itself rather than its result, so calling Value() runs
        // SetupEventSubscriptions, and IsValueCreated becomes true after the first access.
        _eventSubscribe = new Lazy<Action>(() => SetupEventSubscriptions);
        ProgramObservable = _programSubject.AsObservable();
        AvailableProgramsObservable = _availableProgramsSubject.AsObservable();
        VolumeLevelObservable = _volumeLevelSubject.AsObservable();
        MuteObservable = _muteSubject.AsObservable();
        ModulationObservable = _modulationSubject.AsObservable();
        // Battery, streaming and Auracast streams are handed through unchanged from their
        // processors, which also receive the matching notifications in EventReceived.
        BatteryStateObservable = _batteryCallbackProcessor.BatteryStateObservable;
        VolumeRangesObservable = _volumeRangesSubject.AsObservable();
        StreamingStateObservable = _hiStateCallbackProcessor.StreamingStateObservable;
        StreamingQualityObservable = _hiStateCallbackProcessor.StreamingQualityObservable;
        StreamingBandGainsObservable = _streamingBandGainsSubject.AsObservable();
        MicrophoneBandGainsObservable = _microphoneBandGainsSubject.AsObservable();
        // The merged stream drops states with an empty port. CombineLatest then emits nothing
        // until all three subjects have produced a value, and pairs each state with the latest
        // value of every subject. The output keeps the triggering state's port and is enabled only
        // if all three are enabled. For example, noise suppression on, directionality on and
        // target loss off gives false.
        SoundBoosterStateObservable = _noiseSuppressionSubject
            .Merge(_directionalitySubject)
            .Merge(_targetLossSubject)
            .Where(x => !string.IsNullOrEmpty(x.HiPort))
            .CombineLatest(_noiseSuppressionSubject, _directionalitySubject, _targetLossSubject)
            .GroupBy(x => x.Item1.HiPort)
            .SelectMany(g => g.Select(x => new HalSoundBoosterState(g.Key, x.Item2.IsEnabled && x.Item3.IsEnabled && x.Item4.IsEnabled)))
            .AsObservable();
        StreamingDeviceObservable = _hiStateCallbackProcessor.StreamingDeviceObservable;
        AuracastErrorObservable = _auracastEventProcessor.AuracastErrorObservable;
        AuracastSourceAvailableObservable = _auracastEventProcessor.AuracastSourceAvailableObservable;
        AuracastScanningStoppedObservable = _auracastEventProcessor.AuracastScanningStoppedObservable;
    }

    public IObservable<HalSelectedProgram> ProgramObservable { get; }

    public IObservable<HalAvailablePrograms> AvailableProgramsObservable { get; }

    public IObservable<HalVolumeLevel> VolumeLevelObservable { get; }

    public IObservable<HalMuteState> MuteObservable { get; }

    public IObservable<HalTinnitusModulation> ModulationObservable { get; }

    public IObservable<HalBatteryState> BatteryStateObservable { get; }

    public IObservable<HalStreamingState> StreamingStateObservable { get; }

    public IObservable<HalStreamingQuality> StreamingQualityObservable { get; }

    public IObservable<HalVolumeRanges> VolumeRangesObservable { get; }

    public IObservable<HalSoundBoosterState> SoundBoosterStateObservable { get; }

    public IObservable<HalStreamingBandGainsState> StreamingBandGainsObservable { get; }

    public IObservable<HalMicrophoneBandGainsState> MicrophoneBandGainsObservable { get; }

    public IObservable<HalStreamingDevice> StreamingDeviceObservable { get; }

    public IObservable<HalAuracastError> AuracastErrorObservable { get; }

    public IObservable<HalAuracastSourceAvailable> AuracastSourceAvailableObservable { get; }

    public IObservable<HalAuracastScanningStopped> AuracastScanningStoppedObservable { get; }

    public void SubscribeToEvents()
    {
        // The first call runs the setup and marks the Lazy as created; a later call finds it
        // created and skips it, so the manager handlers are not attached twice.
        if (!_eventSubscribe.IsValueCreated)
        {
            _eventSubscribe.Value();
        }
    }

    private void SetupEventSubscriptions()
    {
        _mfDServiceManager.ActivationStateChanged += ActivationStateChanged;
        _mfDServiceManager.MfDEventReceived += EventReceived;
        _mfDServiceManager.CommunicationError += CommunicationError;
    }

    private void ActivationStateChanged(object? sender, ActivationStateChangedEventArgs e)
    {
        // Only the Activated state starts the subscription; the null check keeps a repeated
        // Activated event from adding a second one.
        if (e.ActivationState == ActivationState.Activated)
        {
            if (_currentServicesSubscription == null)
            {
                // The left side's status is used unless it is disconnected or null, in which case
                // the right side's status is used. OfType lets only activated statuses through, so
                // other statuses leave the cached service list as it was.
                _currentServicesSubscription = _sessionStateTracker
                    .Select(ss => ss.LeftConnectionStatus is DisconnectedStatus || ss.LeftConnectionStatus == null
                        ? ss.RightConnectionStatus : ss.LeftConnectionStatus)
                    .WithValue()
                    .OfType<ActivatedStatus>()
                    .Subscribe(s => _currentUtlServices = s.CompatibleServices);
            }
        }
        else
        {
            _currentServicesSubscription?.Dispose();
            _currentServicesSubscription = null;
        }
    }

    private void CommunicationError(object? sender, CommunicationErrorEventArgs e)
    {
    }

    private void EventReceived(object? sender, EventReceivedEventArgs e)
    {
        // Matching is by substring of the notification name, and the first match in the list wins,
        // so the list order decides ties between services whose names overlap.
        var utlService = _currentUtlServices?.FirstOrDefault(service => e.Notification.Name.Contains(service.Name));
        if (utlService == null)
        {
            return;
        }

        // Type patterns are tested in order. TinnitusServiceV1V2 is passed where a
        // TinnitusServiceV1V1 is expected, so it must come before the V1V1 case or V1V1 would
        // capture it. Service types without a case get a no-op.
        Action handler = utlService switch
        {
            ProgramControlServiceV2V0 service => () => HandleProgramControlServiceEvent(e.Port, e.Notification, service),
            VolumeControlServiceV1V1 service => () => HandleVolumeControlServiceEvent(e.Port, e.Notification, service),
            TinnitusServiceV1V2 service => () => HandleTinnitusServiceEventV1V2(e.Port, e.Notification, service),
            TinnitusServiceV1V1 service => () => HandleTinnitusServiceEventV1V1(e.Port, e.Notification, service),
            HiStateService service => () => _hiStateCallbackProcessor.HandleEvent(e.Port, e.Notification, service),
            BatteryService service => () => _batteryCallbackProcessor.HandleEvent(e.Port, e.Notification, service),
            SoundBoosterServiceV1V1 service => () => HandleSoundBoosterServiceEvent(e.Port, e.Notification, service),
            EqualiserServiceV1V1 service => () => _equaliserCallbackProcessor.HandleV1V1Event(e.Port, e.Notification, _streamingBandGainsSubject, _microphoneBandGainsSubject, service),
            EqualiserServiceV1V0 service => () => _equaliserCallbackProcessor.HandleV1V0Event(e.Port, e.Notification, _streamingBandGainsSubject, service),
            AuracastService service => () => _auracastEventProcessor.HandleEvent(e.Port, e.Notification, service),
            _ => () => { }
        };
        handler();
    }

    /// <summary>
    /// Only the active-program notification carries a payload that is read; the program-info
    /// notification just signals, for the port, that the available programs changed.
    /// </summary>
    private void HandleProgramControlServiceEvent(string port, MfdServiceEvent notification, ProgramControlServiceV2V0 service)
    {
        if (notification.Name == service.ActiveProgramChanged)
        {
            HandleProgramChangedEvent(port, notification, service.ProgramIdKey);
        }
        else if (notification.Name == service.ProgramInfoChanged)
        {
            HandleAvailableProgramsChangedEvent(port);
        }
    }

    /// <summary>
    /// Main and streaming volume share one service and differ only in the notification name and the
    /// source tag attached to the emitted value.
    /// </summary>
    private void HandleVolumeControlServiceEvent(string port, MfdServiceEvent notification, VolumeControlServiceV1V1 service)
    {
        if (notification.Name == service.VolumeChanged)
        {
            HandleVolumeChangeEvent(port, notification, service, HalVolumeSource.Main);
        }
        else if (notification.Name == service.MuteStateChanged)
        {
            HandleMuteChangeEvent(port, notification, service, HalVolumeSource.Main);
        }
        else if (notification.Name == service.StreamingVolumeChanged)
        {
            HandleVolumeChangeEvent(port, notification, service, HalVolumeSource.Streaming);
        }
        else if (notification.Name == service.StreamingMuteStateChanged)
        {
            HandleMuteChangeEvent(port, notification, service, HalVolumeSource.Streaming);
        }
    }

    /// <summary>
    /// In V1V2 the changeable flag comes from the payload; any other notification name falls
    /// through to the shared volume and mute handling.
    /// </summary>
    private void HandleTinnitusServiceEventV1V2(string port, MfdServiceEvent notification, TinnitusServiceV1V2 service)
    {
        if (notification.Name == service.ModulationChanged)
        {
            var modulationData = GetModulationData(notification, service);
            if (modulationData.HasValue)
            {
                _modulationSubject.OnNext(new HalTinnitusModulation(port, modulationData.Value.Item1, modulationData.Value.Item2));
            }
        }
        else
        {
            HandleTinnitusServiceEvent(port, notification, service);
        }
    }

    /// <summary>
    /// V1V1 reads the same payload as V1V2, and it still needs the changeable key to be present,
    /// but the emitted flag is derived from the modulation type instead.
    /// </summary>
    private void HandleTinnitusServiceEventV1V1(string port, MfdServiceEvent notification, TinnitusServiceV1V1 service)
    {
        if (notification.Name == service.ModulationChanged)
        {
            var modulationData = GetModulationData(notification, service);
            if (modulationData.HasValue)
            {
                // For example, WhiteNoise gives true and any type outside these four gives false,
                // whatever the payload's changeable value.
                var isChangeable = modulationData.Value.Item1 is TinnitusModulationType.WhiteNoise
                    or TinnitusModulationType.Pink3Db
                    or TinnitusModulationType.SoftGongs
                    or TinnitusModulationType.MusicModulation;
                _modulationSubject.OnNext(new HalTinnitusModulation(port, modulationData.Value.Item1, isChangeable));
            }
        }
        else
        {
            HandleTinnitusServiceEvent(port, notification, service);
        }
    }

    private void HandleTinnitusServiceEvent(string port, MfdServiceEvent notification, TinnitusServiceV1V1 service)
    {
        // The two checks are independent rather than else-if, so a notification whose name equals
        // both keys emits both a volume and a mute value.
        if (notification.Name == service.VolumeChanged)
        {
            HandleVolumeChangeEvent(port, notification, service, HalVolumeSource.Tinnitus);
        }

        if (notification.Name == service.MuteStateChanged)
        {
            HandleMuteChangeEvent(port, notification, service, HalVolumeSource.Tinnitus);
        }
    }

    /// <summary>
    /// Each feature pushes into its own subject, which feeds the combined sound booster stream
    /// built in the constructor.
    /// </summary>
    private void HandleSoundBoosterServiceEvent(string port, MfdServiceEvent notification, SoundBoosterServiceV1V1 service)
    {
        if (notification.Name == service.TargetLossChanged)
        {
            HandleSoundBoosterChangedEvent(port, notification, service, _targetLossSubject);
        }
        else if (notification.Name == service.DirectionalityChanged)
        {
            HandleSoundBoosterChangedEvent(port, notification, service, _directionalitySubject);
        }
        else if (notification.Name == service.NoiseReductionChanged)
        {
            HandleSoundBoosterChangedEvent(port, notification, service, _noiseSuppressionSubject);
        }
    }

    private void HandleProgramChangedEvent(string port, MfdServiceEvent notification, string programIdKey)
    {
        if (notification.TryGetPathValue(programIdKey, out int activeProgram))
        {
            _programSubject.OnNext(new HalSelectedProgram(port, activeProgram));
        }
    }

    private void HandleAvailableProgramsChangedEvent(string port)
    {
        _availableProgramsSubject.OnNext(new HalAvailablePrograms(port));
    }

    /// <summary>
    /// Level and range are read independently, so a notification can emit a level, a range, both,
    /// or neither.
    /// </summary>
    private void HandleVolumeChangeEvent(string port, MfdServiceEvent notification, VolumeService service, HalVolumeSource source)
    {
        if (notification.TryGetPathValue(service.Value, out int level))
        {
            _volumeLevelSubject.OnNext(new HalVolumeLevel(port, level, source));
        }

        if (notification.TryGetPathValue(service.Min, out int min) && notification.TryGetPathValue(service.Max, out int max))
        {
            var range = new VolumeRanges(min, max);
            // Only the slot for the source is filled and the others stay null. For example, a
            // streaming event with min 0 and max 20 emits (port, null, null, range 0..20).
            _volumeRangesSubject.OnNext(new HalVolumeRanges(port,
                source == HalVolumeSource.Main ? range : null,
                source == HalVolumeSource.Tinnitus ? range : null,
                source == HalVolumeSource.Streaming ? range : null));
        }
    }

    private void HandleMuteChangeEvent(string port, MfdServiceEvent notification, VolumeService service, HalVolumeSource source)
    {
        // If the muted key is missing or cannot be read as a bool, nothing is emitted.
        if (notification.TryGetPathValue(service.Muted, out bool muted))
        {
            _muteSubject.OnNext(new HalMuteState(port, muted, source));
        }
    }

    private void HandleSoundBoosterChangedEvent(string port, MfdServiceEvent notification, SoundBoosterServiceV1V1 service, IObserver<HalSoundBoosterState> subject)
    {
        // The feature counts as enabled only when its value equals the reported maximum. For
        // example, value 3 with max 3 gives true, and value 2 gives false.
        if (notification.TryGetPathValue(service.Value, out int value)
            && notification.TryGetPathValue(service.Max, out int max))
        {
            subject.OnNext(new HalSoundBoosterState(port, value == max));
        }
    }

    /// <summary>
    /// Returns null if the modulation string or the changeable flag is missing, or if the string
    /// does not parse, so callers emit nothing in those cases.
    /// </summary>
    private (TinnitusModulationType, bool)? GetModulationData(MfdServiceEvent notification, TinnitusServiceV1V1 service)
    {
        if (!notification.TryGetPathValue(service.ModulationKey, out string? modulation))
        {
            return null;
        }

        if (!notification.TryGetPathValue(service.IsChangeableKey, out bool isChangeable))
        {
            return null;
        }

        // Enum.TryParse is case-sensitive by default, and it also accepts numeric strings, even
        // ones that match no named value.
        if (!Enum.TryParse<TinnitusModulationType>(modulation, out var modulationType))
        {
            return null;
        }

        return (modulationType, isChangeable);
    }
}
