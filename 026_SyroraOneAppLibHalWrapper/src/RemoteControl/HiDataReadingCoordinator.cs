/*
 * Watches the session state and refreshes the remote-control data of the hearing instruments
 * whenever either side becomes activated. Each state is reduced to a per-side activated flag and
 * paired with the value before it. A pair where either side has turned from not activated to
 * activated runs the refresh managers. Any other pair passes the current flags through unchanged.
 * Start builds this subscription once, and Stop disposes it so that a later Start can build a new
 * one.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl
{
    public sealed class HiDataReadingCoordinator(
        ISessionStateTracker sessionStateTracker,
        IRefreshProgramManager programManager,
        IRefreshVolumeManager volumeManager,
        IRefreshVolumePersistencyManager volumePersistencyManager,
        IRefreshStreamingStateManager streamingStateManager,
        IRefreshSoundBoosterManager soundBoosterManager,
        IRefreshMicrophoneEqualizerManager microphoneEqualizerManager,
        IRefreshTinnitusModulationManager tinnitusModulationManager,
        IRefreshBatteryManager batteryManager,
        IRefreshStreamingDevicesManager streamingDevicesManager,
        IRefreshAuracastManager auracastManager,
        IAppLogger<HiDataReadingCoordinator> appLogger)
        : IRemoteControlWorker
    {
        private readonly ISessionStateTracker _sessionStateTracker = sessionStateTracker;
        private readonly IRefreshProgramManager _programManager = programManager;
        private readonly IRefreshVolumeManager _volumeManager = volumeManager;
        private readonly IRefreshVolumePersistencyManager _volumePersistencyManager = volumePersistencyManager;
        private readonly IRefreshStreamingStateManager _streamingStateManager = streamingStateManager;
        private readonly IRefreshSoundBoosterManager _soundBoosterManager = soundBoosterManager;
        private readonly IRefreshMicrophoneEqualizerManager _microphoneEqualizerManager = microphoneEqualizerManager;
        private readonly IRefreshTinnitusModulationManager _tinnitusModulationManager = tinnitusModulationManager;
        private readonly IRefreshBatteryManager _batteryManager = batteryManager;
        private readonly IRefreshStreamingDevicesManager _streamingDevicesManager = streamingDevicesManager;
        private readonly IRefreshAuracastManager _auracastManager = auracastManager;

        private readonly IAppLogger<HiDataReadingCoordinator> _appLogger = appLogger;

        private IDisposable? _subscription;

        public void Start()
        {
            // A second Start while already subscribed is ignored, so the pipeline and its
            // refreshes are never doubled.
            if (_subscription is not null)
            {
                return;
            }

            // The pair's first item is passed to AnyHiReconnected as the previous flags and the
            // second as the current flags. Pairs whose current flags are null are dropped before
            // the switch, which is why the later lambdas can use the null-forgiving operator.
            _subscription = _sessionStateTracker
                .Select(state =>
                    new HiData<bool>(
                        state.LeftConnectionStatus is ActivatedStatus,
                        state.RightConnectionStatus is ActivatedStatus))
                .DistinctUntilAnyChanged()
                .PairWithPrevious()
                .Where(data => data.Item2 != null)
                .SwitchStream(
                    data => AnyHiReconnected(data.Item1, data.Item2!),
                    data => LoadDataStream(data.Item2!),
                    data => Observable.Return(data.Item2!))
                .WithValue()
                .Replay(1)
                .AutoConnect()
                .Subscribe();
        }

        public void Stop()
        {
            _subscription?.Dispose();
            // Clearing the field re-arms the guard in Start.
            _subscription = null;
        }

        private IObservable<HiData<bool>> LoadDataStream(HiData<bool> data)
        {
            // The refresh runs only when the one-item stream is subscribed, and the closing log
            // line follows only after the refresh has completed.
            return Observable.Return(data)
                .Do(_ => _appLogger.LogOperationStarted($"Refreshing remote control state Left connected: {data.Left} and Right connected: {data.Right}"))
                .DoAsync(_ => RunReconnectionOperations())
                .Do(_ => _appLogger.LogOperationStarted("Refreshed remote control state."));
        }

        /// <summary>
        /// Previous (Left true, Right false) and current (true, true) give true because the right
        /// side turned on. Current (true, false) after (true, true) gives false. With no previous
        /// value, any side that is currently activated counts as reconnected.
        /// </summary>
        private static bool AnyHiReconnected(HiData<bool>? previous, HiData<bool> current)
        {
            var leftReconnected = (previous is null || !previous.Left) && current.Left;
            var rightReconnected = (previous is null || !previous.Right) && current.Right;
            return leftReconnected || rightReconnected;
        }

        private async Task RunReconnectionOperations()
        {
            // The protocol comes from the tracker's state at refresh time, not from the state that
            // started the refresh.
            var protocol = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol();
            if (protocol == HearingAidProtocol.UTL)
            {
                await RunUtlReconnectionTasks();
            }
            else
            {
                await RunGattReconnectionTasks();
            }
        }

        /// <summary>
        /// Refreshes run in two batches. The second batch starts only after every task in the first
        /// has finished. If any first-batch task faults, the await throws and the second batch
        /// never runs.
        /// </summary>
        private async Task RunUtlReconnectionTasks()
        {
            // Volume, streaming state, battery and program refresh together in the first batch.
            Task volumeTask = _volumeManager.Refresh();

            await Task.WhenAll(volumeTask, _streamingStateManager.Refresh(), _batteryManager.Refresh(), _programManager.Refresh());

            Task soundBoosterTask = _soundBoosterManager.Refresh();

            // The Auracast refresh appears only in this UTL path.
            await Task.WhenAll(soundBoosterTask, _tinnitusModulationManager.Refresh(), _microphoneEqualizerManager.Refresh(), _volumePersistencyManager.Refresh(), _streamingDevicesManager.Refresh(), _auracastManager.Refresh());
        }

        /// <summary>
        /// Each refresh is awaited before the next one starts, so they run strictly one at a time
        /// in the listed order. An exception from any refresh stops all the refreshes after it.
        /// </summary>
        private async Task RunGattReconnectionTasks()
        {
            await _volumeManager.Refresh();
            await _programManager.Refresh();
            await _streamingStateManager.Refresh();
            await _batteryManager.Refresh();
            await _soundBoosterManager.Refresh();
            await _tinnitusModulationManager.Refresh();
            await _microphoneEqualizerManager.Refresh();
            await _volumePersistencyManager.Refresh();
            await _streamingDevicesManager.Refresh();
        }
    }
}
