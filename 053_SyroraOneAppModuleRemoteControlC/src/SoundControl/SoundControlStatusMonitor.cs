/*
 * Combines session, program, volume, streaming, toolbox and desynchronization trackers into one
 * SoundControlBindable that the UI binds to. The constructor first registers state subscriptions
 * for activation, interaction disabling, toolbox hiding, forced split, device name and slider
 * state, which only Dispose releases. It then calls Subscribe for the data pipelines, which
 * UnSubscribe can release. Volume pipes live in a separate set: ActivateVolumeCallbacks rebuilds
 * them on app-ready and after each completed program change, and they are dropped when a program
 * change starts or every instrument is in the charger or disconnected. The shared
 * _ignoreVolumeCallbacks flag mutes those pipes while programs change or volume operations run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Desync;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;
using Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

/// <summary>
/// Handles data updates for selected sound control and maps values to a single presentation model.
/// </summary>
internal class SoundControlStatusMonitor : ISoundControlStatusMonitor, IDisposable
{
    private readonly IVolumeOperationsExecutingCounter _volumeOperationsExecutingCounter;
    private readonly IToolboxTracker _toolboxTracker;
    private readonly Equaliser.Streaming.IStreamingBandGainsService _equaliserService;
    private readonly Lib.Hal.Session.Contracts.SessionState.ISessionStateTracker _sessionStateTracker;
    private readonly IStreamingDevicesFlow _streamingDevicesFlow;
    private readonly IStreamingStateTracker _streamingStateTracker;
    private readonly IProgramTracker _programTracker;
    private readonly ISoundControlReadyTracker _soundControlReadyTracker;
    private readonly IAppTinnitusPersistencyRepository _appTinnitusPersistencyRepository;
    private readonly IProgramDesynchronizedTracker _programDesynchronizedTracker;
    private readonly IDesynchronizedFlow _desynchronizedFlow;
    private readonly IStreamingDesynchronizedTracker _streamingDesynchronizedTracker;
    private readonly IAppLogger<SoundControlStatusMonitor> _appLogger;
    private readonly IVolumePersistencyManager _volumePersistencyManager;
    private readonly Lib.Hal.RemoteControl.Contracts.IHiEventNotifier _hiEventNotifier;
    private readonly IVolumeSplitTracker _volumeSplitTracker;
    private readonly Volume.Source.IVolumeSourceTracker _volumeSourceTracker;
    private readonly IStreamingDevicesTracker _streamingDevicesTracker;
    private readonly IVolumeSplitSetter _volumeSplitSetter;

    /// <summary>
    /// Data subscriptions built by Subscribe; UnSubscribe clears them, which disposes each one.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();
    /// <summary>
    /// Volume pipe subscriptions, kept apart so ActivateVolumeCallbacks and
    /// DeactivateVolumeCallbacks can rebuild or drop them without touching the other pipelines.
    /// </summary>
    private readonly CompositeDisposable _volumeSubscriptions = new();
    /// <summary>
    /// Subscriptions made in the constructor; only Dispose clears them.
    /// </summary>
    private readonly CompositeDisposable _soundControlStateSubscriptions = new();

    private readonly IVolumeTracker _volumeTracker;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Read from the session state on every access, so it reflects the instruments selected at the
    /// moment of the call.
    /// </summary>
    private bool IsUtl => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == Lib.Hal.Session.Contracts.HearingInstrument.HearingAidProtocol.UTL;

    /// <summary>
    /// True only when exactly two instruments are selected; UpdateBindable uses it to choose
    /// per-side display or one shared value.
    /// </summary>
    private bool IsBinaural => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHiQuantity() == 2;

    /// <summary>
    /// Single presentation model that the pipelines in this class write into.
    /// </summary>
    public SoundControlBindable SoundControlBindable { get; } = new();

    /// <summary>
    /// While true, CreateVolumePipe drops emissions. It is set when the program list changes,
    /// follows the volume operations counter, and is reset by ActivateVolumeCallbacks.
    /// </summary>
    private bool _ignoreVolumeCallbacks;

    /// <summary>
    /// sliderStateMonitor and both band gains trackers are used only here and are not stored in
    /// fields.
    /// </summary>
    public SoundControlStatusMonitor(
        IVolumeOperationsExecutingCounter volumeOperationsExecutingCounter,
        IVolumeSliderStateMonitor sliderStateMonitor,
        IToolboxTracker toolboxTracker,
        Equaliser.Streaming.IStreamingBandGainsService streamingBandGainsService,
        Lib.Hal.Session.Contracts.SessionState.ISessionStateTracker sessionStateTracker,
        IStreamingDevicesFlow streamingDevicesFlow,
        IStreamingStateTracker streamingStateTracker,
        IProgramTracker programTracker,
        ISoundControlReadyTracker soundControlReadyTracker,
        IVolumeSplitTracker volumeSplitTracker,
        IVolumeSourceTracker volumeSourceTracker,
        IStreamingDevicesTracker streamingDevicesTracker,
        IVolumeTracker volumeTracker,
        IAppTinnitusPersistencyRepository appTinnitusPersistencyRepository,
        IProgramDesynchronizedTracker programDesynchronizedTracker,
        IDesynchronizedFlow desynchronizedFlow,
        IStreamingDesynchronizedTracker streamingDesynchronizedTracker,
        IVolumeSplitSetter volumeSplitSetter,
        IAppLogger<SoundControlStatusMonitor> appLogger,
        Equaliser.Streaming.IStreamingBandGainsTracker streamingBandGainsTracker,
        IMicrophoneBandGainsTracker microphoneBandGainsTracker,
        IVolumePersistencyManager volumePersistencyManager,
        Lib.Hal.RemoteControl.Contracts.IHiEventNotifier hiEventNotifier,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _volumeOperationsExecutingCounter = volumeOperationsExecutingCounter;
        _toolboxTracker = toolboxTracker;
        _equaliserService = streamingBandGainsService;
        _sessionStateTracker = sessionStateTracker;
        _streamingDevicesFlow = streamingDevicesFlow;
        _streamingStateTracker = streamingStateTracker;
        _programTracker = programTracker;
        _soundControlReadyTracker = soundControlReadyTracker;
        _volumeSplitTracker = volumeSplitTracker;
        _volumeSourceTracker = volumeSourceTracker;
        _streamingDevicesTracker = streamingDevicesTracker;
        _volumeTracker = volumeTracker;
        _appTinnitusPersistencyRepository = appTinnitusPersistencyRepository;
        _programDesynchronizedTracker = programDesynchronizedTracker;
        _desynchronizedFlow = desynchronizedFlow;
        _streamingDesynchronizedTracker = streamingDesynchronizedTracker;
        _volumeSplitSetter = volumeSplitSetter;
        _appLogger = appLogger;
        _volumePersistencyManager = volumePersistencyManager;
        _hiEventNotifier = hiEventNotifier;
        _performanceMeasurementService = performanceMeasurementService;

        // Re-evaluates whenever the set of "any instrument connecting, disconnected, unfitted,
        // mid-update or in charger" changes, possibly forcing the split view.
        _soundControlStateSubscriptions.Add(SubscribeForceUnmerge());

        _soundControlStateSubscriptions.Add(SubscribeStreamingDeviceNameChange());
        
        // Subscribed with no observer callback, only to hold an active subscription on each band
        // gains observable until Dispose clears it.
        _soundControlStateSubscriptions.Add(streamingBandGainsTracker.BandGainsChangedObservable.Subscribe());
        _soundControlStateSubscriptions.Add(microphoneBandGainsTracker.BandGainsChangedObservable.Subscribe());

        _soundControlStateSubscriptions.Add(SubscribeActivation());
        _soundControlStateSubscriptions.Add(SubscribeInteractionsDisable());
        _soundControlStateSubscriptions.Add(SubscribeToolboxHide());
        // The slider monitor receives the bindable and returns its own subscription, which Dispose
        // releases with the others.
        _soundControlStateSubscriptions.Add(sliderStateMonitor.SubscribeSliderStateChanges(SoundControlBindable));

        // Data pipelines are registered after all state pipelines.
        Subscribe();
    }

    #region Subscribing to sound control ready
    /// <summary>
    /// Subscription for app sound control ready state.
    /// It subscribes to session change to ensure that the correct data is fetched after the app is unlocked.
    /// <remarks>Will activate volume callbacks.</remarks>
    /// </summary>
    private IDisposable SubscribeActivation()
    {
        // Each ready signal re-reads the current session state instead of using the emitted value.
        // On the main thread it rebuilds volume pipes, sets interaction and toolbox flags, and
        // then marks the bindable initialized, in that order.
        return _soundControlReadyTracker.AppReadyObservable
            .Select(_ => _sessionStateTracker.CurrentState)
            .Do(state => _appLogger.LogOperationStarted($"SoundControl activating Left status: {state.LeftConnectionStatus} Right status: {state.RightConnectionStatus}", nameof(SubscribeActivation)))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ =>
            {
                ActivateVolumeCallbacks();
            })
            .Do(state =>
            {
                // Example: left in charger and right connected means not all instruments meet the
                // condition, so interactions are enabled; both disconnected disables them.
                SoundControlBindable.InteractionsEnabled = !state.AllInstrumentsStatusMeet(s => s is InChargerStatus or DisconnectedStatus);
            })
            .Do(state =>
            {
                SoundControlBindable.ShouldShowToolbox = !state.AllInstrumentsDisconnected();
            })
            .Do(_ =>
            {
                SoundControlBindable.Initialized = true;
            })
            .Subscribe(_ =>
            {
                _appLogger.LogOperationSucceeded("SoundControl activated", nameof(SubscribeActivation));

                // Records one step per activation; Finish runs only when RecordStep returns a
                // non-null value.
                _performanceMeasurementService.StartOrContinueMeasurement(
                        ConnectivityPerformanceSensor.SensorName,
                        ConnectivityPerformanceSensor.SensorId
                    )
                    .RecordStep("Sound Control activated")
                    ?.Finish();
            });
    }
    
    /// <summary>
    /// Disables interactions whenever session is not connected to hearing aids.
    /// Fires also when app is gone to the background.
    /// </summary>
    private IDisposable SubscribeInteractionsDisable()
    {
        // Passes only states where every instrument is in the charger or disconnected. It drops
        // the volume pipes and disables interactions; nothing here turns them back on, which
        // happens on the next activation.
        return _sessionStateTracker
            .Where(z => z.AllInstrumentsStatusMeet(status => status is InChargerStatus or DisconnectedStatus))
            .Do(state => _appLogger.Debug($"Disabling interactions, Left status: {state.LeftConnectionStatus} Right status: {state.RightConnectionStatus}", nameof(SubscribeInteractionsDisable)))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ =>
            {
                DeactivateVolumeCallbacks();
            })
            .Do(_ =>
            {
                SoundControlBindable.InteractionsEnabled = false;
            })
            .Subscribe();
    }

    private IDisposable SubscribeToolboxHide()
    {
        // Only hides the toolbox; showing it again is left to SubscribeActivation.
        return _sessionStateTracker
            .Where(state => state.AllInstrumentsDisconnected())
            .Do(state => _appLogger.Debug($"Hiding toolboxes, Left status: {state.LeftConnectionStatus} Right status: {state.RightConnectionStatus}", nameof(SubscribeToolboxHide)))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                SoundControlBindable.ShouldShowToolbox = false;
            });
    }
    #endregion

    #region Subscribing to data updates

    /// <summary>
    /// Clears data subscriptions, then state subscriptions; CompositeDisposable.Clear disposes each
    /// entry and leaves the container reusable.
    /// </summary>
    public void Dispose()
    {
        UnSubscribe();

        _soundControlStateSubscriptions.Clear();
    }

    private void UnSubscribe()
    {
        _subscriptions.Clear();
    }

    private void Subscribe()
    {
        // Clearing first means a repeated call replaces the pipelines instead of stacking
        // duplicates.
        UnSubscribe();

        // The flag is raised before the new list is projected, so volume pipes stay muted until
        // ActivateVolumeCallbacks resets it. The projection yields null for an empty HAL
        // collection.
        _subscriptions.Add(
            _programTracker.ProgramsChangedObservable
                .Do(_ => { _ignoreVolumeCallbacks = true; })
                .Select(ProjectHalProgramToUiHearingAidPrograms)
                .WithValue()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(items => { SoundControlBindable.Programs = items.ToList(); }));

        // The shown volume is redrawn before IsVolumeSplit is assigned.
        _subscriptions.Add(
            _volumeSplitTracker.IsSplitChangedObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(_ => { SetProperVolumeStates(); }) // Update shown volume immediately, let callbacks do the rest
                .Subscribe(isSplit => { SoundControlBindable.IsVolumeSplit = isSplit; }));
        
        // DistinctUntilChanged keys on State only, so a side change with the same state emits
        // nothing. Only side-specific desynchronization continues. It looks up the program to sync
        // to (null when absent or no list), applies it, stores it and then starts the info flow.
        _subscriptions.Add(
            _programDesynchronizedTracker.ProgramStateObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .DistinctUntilChanged(static desyncState => desyncState.State)
                .Do(v => { SoundControlBindable.IsProgramDesynchronized = v.State == SynchronizationState.Desynchronized; })
                .Where(v => v.Side != Side.All && v.State == SynchronizationState.Desynchronized)
                .DoAsync(async v =>
                {
                    Program.HearingAidProgramUiModel? selectedProgram = SoundControlBindable.Programs?.FirstOrDefault(p => p.Id == v.IdToBeSynchronizedTo);

                    await SetSelectedProgramAsync(selectedProgram?.Id);
                    // Assigned even when the lookup found nothing, which clears the selection.
                    SoundControlBindable.SelectedProgram = selectedProgram;

                    await _desynchronizedFlow.StartProgramDesynchronizedInfoAsync();
                })
                .Subscribe());

        _subscriptions.Add(
            CreateProgramObservable()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(hearingAidProgram =>
                {
                    SoundControlBindable.SelectedProgram = hearingAidProgram;
                }));

        _subscriptions.Add(SubscribeStreamingStateChange());

        _subscriptions.Add(SubscribeToolboxChange());

        // The new source is passed explicitly to SetProperVolumeStates because
        // SoundControlBindable.VolumeSource is only updated in the last step of this chain.
        _subscriptions.Add(
            _volumeSourceTracker
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(s => { SetProperVolumeStates(s); }) // Update shown volume immediately, let callbacks do the rest
                .Do(SetStreamingPriorityEnabled)
                .Subscribe(v => { SoundControlBindable.VolumeSource = v; })
        );

        _subscriptions.Add(
            _streamingDesynchronizedTracker.StreamingObservable.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(v => SoundControlBindable.IsStreamingDesynchronized = v));

        // Switch drops a pending delayed false if the count rises again within 10 ms. Example:
        // counts 1, 0, 1 arriving 5 ms apart emit true, the false is cancelled, and true again;
        // DistinctUntilChanged passes a single true.
        _volumeOperationsExecutingCounter
            .Select(count => count > 0
                ? Observable.Return(true)
                : Observable.Return(false).Delay(TimeSpan.FromMilliseconds(10)))
            .Switch()
            .DistinctUntilChanged()
            .Subscribe(v =>
                {
                    _ignoreVolumeCallbacks = v;
                });

        // Only a false value, meaning persistency was turned off, triggers a volume refresh; true
        // values are filtered out.
        _subscriptions.Add(
            _volumePersistencyManager.PersistencyStream
                .Where(isEnabled => !isEnabled)
                .DoAsync(async _ =>
                {
                    await _volumeTracker.Refresh();
                })
                .Subscribe());
    }

    private IDisposable SubscribeToolboxChange()
    {
        // Each emission is copied into a list; GetToolboxItem searches this list.
        return _toolboxTracker
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(values => SoundControlBindable.ToolboxItems = values.ToList());
    }

    private IDisposable SubscribeStreamingStateChange()
    {
        // Synchronize serializes emissions so RefreshStreamingAsync finishes before the UI updates
        // on the main thread. RefreshVolumeOnStreamingInactive then runs 60 ms later on the task
        // pool.
        return _streamingStateTracker.StreamingStateChangedObservable
            .Synchronize()
            .DoAsync(RefreshStreamingAsync)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ => { SetProperVolumeStates(); }) // Update shown volume immediately, let callbacks do the rest
            .Do(_ => { SetStreamingPriorityEnabled(_volumeSourceTracker.Current); })
            .Delay(TimeSpan.FromMilliseconds(60), RxApp.TaskpoolScheduler)
            .Subscribe(RefreshVolumeOnStreamingInactive);
    }

    private async Task RefreshStreamingAsync(StreamingStateMergedModel state)
    {
        // Only device streaming triggers work. On UTL the streaming volume of the last updated
        // side is also refreshed; band gains are restored for the selected program on any
        // protocol.
        if (state.IsDeviceStreamingActiveOnAnySide())
        {
            if (IsUtl)
            {
                await SetVolumeForStreamingAsync(state);
            }

            await _equaliserService.RestoreStreamingBandGainsAsync(SoundControlBindable.SelectedProgram, state);
        }
    }

    private void SetStreamingPriorityEnabled(VolumeSource newVolumeSource)
    {
        // Example: source Streaming with phone streaming on either side enables the overlay;
        // source Main disables it regardless of streaming.
        SoundControlBindable.StreamingPriorityOverlayEnabled = newVolumeSource != VolumeSource.Main && _streamingStateTracker.Current.IsPhoneStreamingActiveOnAnySide();
    }

    private void ActivateVolumeCallbacks()
    {
        // Existing pipes are disposed first so activation on app-ready and after every program
        // change never duplicates them. The flag is then cleared so the new pipes pass emissions.
        if (_volumeSubscriptions.Count != 0)
        {
            DeactivateVolumeCallbacks();
        }

        _ignoreVolumeCallbacks = false;

        // Whichever pipe fires, SetProperVolumeStates redraws from the bindable's current
        // VolumeSource, not from the source of that pipe.
        _volumeSubscriptions.Add(CreateVolumePipe(_volumeTracker.MainVolumeObservable, VolumeSource.Main));
        _volumeSubscriptions.Add(CreateVolumePipe(_volumeTracker.TinnitusVolumeObservable, VolumeSource.Tinnitus));
        _volumeSubscriptions.Add(CreateVolumePipe(_volumeTracker.StreamingVolumeObservable, VolumeSource.Streaming));
    }

    private IDisposable CreateVolumePipe(IObservable<VolumeMergedModel> observable, VolumeSource source)
    {
        // The first log runs before the filter, so dropped emissions are logged too. The flag is
        // read at each emission, not when the pipe is created.
        return observable
            .Do(data => _appLogger.LogOperationStarted($"Start volume pipe for {PrepareVolumeLogMessage(data, source)}", nameof(CreateVolumePipe)))
            .Where(_ => !_ignoreVolumeCallbacks)
            .Do(data => _appLogger.LogOperationEnded($"{PrepareVolumeLogMessage(data, source)} should update volume states", nameof(CreateVolumePipe)))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ =>
            {
                SetProperVolumeStates();
            })
            .Subscribe();
    }

    private string PrepareVolumeLogMessage(VolumeMergedModel model, VolumeSource source)
    {
        return $"model has following data: Source {source}, Left: {PrepareVolume(model.Left)} Right: {PrepareVolume(model.Right)}, Last updated side was {model.LastUpdatedSide}";
    }
    
    private string PrepareVolume(VolumeData volume)
    {
        // A missing side, such as on a single instrument, logs as empty text.
        if(volume is null)
        {
            return string.Empty;
        }

        return $"Value: {volume.Value}, IsMuted: {volume.IsMuted}, Minimum: {volume.Minimum}, Maximum: {volume.Maximum}";
    }

    private void DeactivateVolumeCallbacks()
    {
        _volumeSubscriptions.Clear();
    }

    private IObservable<Program.HearingAidProgramUiModel> CreateProgramObservable()
    {
        // Every program change drops the volume pipes first. Only consistent states pass: exactly
        // one side present, or both present with the same Id. Example: Left 3, Right null passes;
        // Left 3, Right 4 is filtered, so pipes stay off until the sides agree. The chain then
        // applies the program, retrieves tinnitus volume if needed, and only then rebuilds the
        // volume pipes.
        return _programTracker.ProgramChangedObservable
            .Do(_ => { DeactivateVolumeCallbacks(); })
            .Where(data => ((data.Left == null) ^ (data.Right == null)) || (data is { Left: not null, Right: not null } && data.Left?.Id == data.Right?.Id))
            .Select(data => data.LastUpdatedOrAny())
            .WithValue()
            .Do(program =>
            {
                // Clears a selection that differs from the incoming program before the
                // asynchronous apply, so the old program is not left shown.
                if (SoundControlBindable.SelectedProgram != null &&
                    SoundControlBindable.SelectedProgram.Id != program.Id)
                {
                    //volumeOperationsExecutingCounter will not decrease to 0, so reset selected program.
                    SoundControlBindable.SelectedProgram = null;
                }
            })
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectAsync(async program => await SetSelectedProgramAsync(program.Id))
            .DoAsync(RetrieveTinnitusIfNeededAsync)
            .Do(_ => { ActivateVolumeCallbacks(); })
            .Do(model =>
            {
                _appLogger.LogOperationSucceeded($"Synchronized flow for program with ID {model?.Id} finished", nameof(CreateProgramObservable));
            });
    }

    private IDisposable SubscribeForceUnmerge()
    {
        // DistinctUntilChanged means the split check runs only when the result flips, in either
        // direction.
        return _sessionStateTracker
            .Select(state => state.AnyStatusIsExactly([
                typeof(ConnectingStatus),
                typeof(DisconnectedStatus),
                typeof(IncompleteFitting),
                typeof(FwUpdateUnfinished),
                typeof(InChargerStatus)
            ]))
            .DistinctUntilChanged()
            .ObserveOn(RxApp.MainThreadScheduler)
            .DoAsync(_ => ForceUnMergedViewIfNeededAsync())
            .Subscribe();
    }

    private Task ForceUnMergedViewIfNeededAsync()
    {
        ToolboxItem? toolbox = GetToolboxItem(FeatureType.VolumeMergedSplit);

        // No-op when the split feature is not in the toolbox or the view is already split;
        // otherwise requests the split.
        if (toolbox is null || _volumeSplitTracker.IsSplit)
        {
            return Task.CompletedTask;
        }

        return _volumeSplitSetter.SetValue(true, false);
    }

    private IDisposable SubscribeStreamingDeviceNameChange()
    {
        // Yields the selected device, or null when none is selected.
        return _streamingDevicesTracker.StreamingDevicesChangedObservable
            .Select(devicesState => devicesState.Devices.FirstOrDefault(d => d.IsSelected))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(StreamingDeviceNameChanged)
            .Subscribe();
    }

    private void StreamingDeviceNameChanged(StreamingDevice? streamingDevice)
    {
        // The device name is shown only when the selected program supports streaming; otherwise it
        // is cleared.
        SoundControlBindable.StreamingDeviceName = SoundControlBindable.SelectedProgram.SupportsStreaming() ? streamingDevice?.Name : null;
    }

    private ToolboxItem? GetToolboxItem(FeatureType featureType)
    {
        // Returns null when no toolbox item has the requested feature.
        return SoundControlBindable.ToolboxItems.FirstOrDefault(t => t.FeatureType == featureType);
    }

    private IEnumerable<Program.HearingAidProgramUiModel>? ProjectHalProgramToUiHearingAidPrograms(IReadOnlyCollection<Lib.Hal.RemoteControl.Contracts.Program.HearingAidProgram> halPrograms)
    {
        // Returns null for an empty collection; otherwise one UI model per HAL program, in the
        // same order.
        if (halPrograms.Count == 0)
        {
            return null;
        }

        return new List<Program.HearingAidProgramUiModel>(halPrograms.Select(x => new Program.HearingAidProgramUiModel(x)));
    }

    private async Task<Program.HearingAidProgramUiModel?> SetSelectedProgramAsync(int? selectedProgramId)
    {
        // Acts only when the Id is non-null and present in the current list; otherwise it returns
        // null with no side effects.
        if (selectedProgramId != null && SoundControlBindable.Programs?.FirstOrDefault(z => z.Id == selectedProgramId) is not null)
        {
            Program.HearingAidProgramUiModel selectedProgram = SoundControlBindable.Programs.First(p => p.Id == selectedProgramId);

            // Streaming devices are cleaned up for every category except StreamingChangeOnly,
            // while the device name is cleared in both cases.
            if (selectedProgram.ProgramCategory is not ProgramCategory.StreamingChangeOnly)
                await _streamingDevicesFlow.CleanupAsync();

            SoundControlBindable.StreamingDeviceName = null;

            SetProperVolumeStates();
            // Band gains are restored for the newly selected program using the current streaming
            // state.
            await _equaliserService.RestoreStreamingBandGainsAsync(selectedProgram, _streamingStateTracker.Current);

            return selectedProgram;
        }

        return null;
    }

    private void RefreshVolumeOnStreamingInactive(StreamingStateMergedModel state)
    {
        // Refreshes only when no streaming of any kind is active on either side.
        if (!state.IsAnyStreamingActiveOnAnySide())
        {
            _volumeTracker.Refresh();
        }
    }

    private Task<Unit> WaitForVolumeCallback()
    {
        // On UTL the timeout is zero, so the wait ends at once with the fallback. Otherwise it
        // waits up to 1000 ms for the first tinnitus VolumeEvent. Both paths complete with Unit,
        // because the timeout switches to Observable.Return instead of failing.
        var timeout = IsUtl ? 0 : 1000;

        return _hiEventNotifier.OfType<Lib.Hal.RemoteControl.Contracts.Volume.VolumeEvent>()
            .Where(ve => ve.VolumeSource == VolumeSource.Tinnitus)
            .FirstAsync().Select(_ => Unit.Default)
            .Timeout(TimeSpan.FromMilliseconds(timeout), Observable.Return(Unit.Default))
            .ToTask();
    }

    private async Task RetrieveTinnitusIfNeededAsync(Lib.Hal.RemoteControl.Contracts.Program.HearingAidProgram? selectedProgram)
    {
        // Only tinnitus programs wait for the tinnitus volume event (or its timeout) before the
        // persisted tinnitus volume is applied for that program Id.
        if (selectedProgram?.IsTinnitus == true)
        {
            await WaitForVolumeCallback();
            await _appTinnitusPersistencyRepository.ApplyPersistedTinnitusVolume(selectedProgram.Id);
        }
    }

    private async Task SetVolumeForStreamingAsync(StreamingStateMergedModel streamingState)
    {
        // Requires a known last updated side with device streaming active on it. Example:
        // LastUpdatedSide Right with device streaming on the right model calls
        // RefreshStreaming(Right).
        if (streamingState.LastUpdatedSide != null && Lib.Hal.RemoteControl.Contracts.Streaming.StreamingStateExtensions.IsDeviceStreamingActive(streamingState.LastUpdatedSide == Side.Left ? streamingState.Left : streamingState.Right))
        {
            await _volumeTracker.RefreshStreaming((Side)streamingState.LastUpdatedSide);
        }
    }

    private void SetProperVolumeStates(VolumeSource? source = null)
    {
        // An explicit source overrides the bindable's current one; a value other than the three
        // handled leaves the bindable untouched.
        VolumeSource streamingPrio = source ?? SoundControlBindable.VolumeSource;

        if (streamingPrio == VolumeSource.Tinnitus)
        {
            UpdateBindable(_volumeTracker.CurrentTinnitus);
        }
        else if (streamingPrio == VolumeSource.Streaming)
        {
            UpdateBindable(_volumeTracker.CurrentStreaming);
        }
        else if (streamingPrio == VolumeSource.Main)
        {
            UpdateBindable(_volumeTracker.CurrentMain);
        }
    }

    private void UpdateBindable(VolumeMergedModel model)
    {
        // With two instruments each side gets its own data and the merged value is computed.
        // Otherwise whichever side is present fills left, right and merged alike, with left
        // preferred when both are set.
        if (IsBinaural)
        {
            SoundControlBindable.Left.Update(model.Left);
            SoundControlBindable.Right.Update(model.Right);

            SoundControlBindable.Merged.Update(GetMergedData(model));
        }
        else
        {
            VolumeData? sideless = model.Left ?? model.Right;

            SoundControlBindable.Left.Update(sideless);
            SoundControlBindable.Right.Update(sideless);

            SoundControlBindable.Merged.Update(sideless);
        }
    }

    private VolumeDataModel GetMergedData(VolumeMergedModel model)
    {
        // With a known last updated side and data on both sides, the merge is anchored on that
        // side's value and mute state. Example: Left updated with value 5, unmuted, gives
        // GetMergedVolume(Left, Right, 5, false).
        if (model.LastUpdatedSide != null && model.HasBinauralData)
        {
            return model.LastUpdatedSide == Side.Left ?
                VolumeCalculator.GetMergedVolume(model.Left, model.Right, model.Left.Value, model.Left.IsMuted) :
                VolumeCalculator.GetMergedVolume(model.Left, model.Right, model.Right.Value, model.Right.IsMuted);
        }
        else
        {
            // Without binaural data or a known side, the two-argument overload is used.
            return VolumeCalculator.GetMergedVolume(model.Left, model.Right);
        }
    }
    #endregion
}
