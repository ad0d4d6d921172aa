/*
 * Keeps one combined left/right battery state and publishes it as a replayed stream. Pushed
 * battery events, manual refresh reads and per-side disconnects all become side-tagged updates,
 * which are folded into that state. Refresh reads the battery data through the command executor
 * and retries on a delay while the reading looks corrupted. Each new state is also stored in
 * CurrentState.
 */
using DryIoc;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery
{
    [ContainerRegistered(As = typeof(IBatteryManager), Singleton = true)]
    [ContainerRegistered(As = typeof(IRefreshBatteryManager), Singleton = true)]
    public sealed class BatteryManager : IBatteryManager, IRefreshBatteryManager
    {
        private readonly IHiEventNotifier _hiEventNotifier;
        private readonly IHiCommandExecutor _commandExecutor;
        private readonly ISessionStateTracker _sessionStateTracker;
        private readonly IScheduler _delayScheduler;

        public IObservable<HiData<BatteryRawData>> BatteryDataStream { get; }

        /// <summary>
        /// Receives the side-tagged readings from Refresh so they flow into the same fold as the
        /// pushed events.
        /// </summary>
        private readonly Subject<BatteryStateData> _refreshTrigger = new();
        /// <summary>
        /// Holds the latest value emitted by BatteryDataStream and starts with both sides null.
        /// </summary>
        public HiData<BatteryRawData> CurrentState { get; set; } = new(null, null);
        private const int MaxCorruptedBatteryDataPolls = 12;
        private static readonly TimeSpan DelayBetweenCorruptedDataPolls = TimeSpan.FromSeconds(5.0);

        public BatteryManager(
            IHiEventNotifier hiEventNotifier,
            IHiCommandExecutor commandExecutor,
            ISessionStateTracker sessionStateTracker,
            IAppLogger<BatteryManager> logger,
            IScheduler? delayScheduler = null)
        {
            _hiEventNotifier = hiEventNotifier;
            _commandExecutor = commandExecutor;
            _sessionStateTracker = sessionStateTracker;
            // Tests can pass in a scheduler so the retry delay runs on virtual time.
            _delayScheduler = delayScheduler ?? TaskPoolScheduler.Default;

            // Scan starts with both sides null and replaces one side per update.
            // DistinctUntilChanged drops updates that leave the record unchanged. AutoConnect(0)
            // subscribes at construction, so CurrentState is kept current even before anyone
            // subscribes. Replay(1) then gives late subscribers the latest state.
            BatteryDataStream = _refreshTrigger
                .Merge(GetHiEventStream())
                .Merge(GetDisconnectStream(Side.Left))
                .Merge(GetDisconnectStream(Side.Right))
                .Scan(new HiData<BatteryRawData>(null, null), UpdateBatteryState)
                .DistinctUntilChanged()
                .Do(data => CurrentState = data)
                .Do(data => logger.Debug("Battery data changed: {data}", data))
                .Replay(1)
                .AutoConnect(0);
        }

        /// <summary>
        /// The subscription is never awaited or kept, so the returned task completes before any
        /// read finishes. Each emitted reading, corrupted ones included, is pushed per side. Take
        /// caps the emitted readings at twelve, which also ends the retry loop.
        /// </summary>
        public Task Refresh()
        {
            // Try refresh the battery level until the data is not corrupted, try up to MaxCorruptedBatteryDataPolls times
            ReadNonCorruptedBatteryData()
                .RetryWhen((error) =>
                    error.Delay(DelayBetweenCorruptedDataPolls, _delayScheduler)
            )
                .Take(MaxCorruptedBatteryDataPolls)
                .Subscribe((obs) =>
                {
                    if (obs.Left != null)
                    {
                        _refreshTrigger.OnNext(new BatteryStateData(Side.Left, obs.Left));
                    }
                    if (obs.Right != null)
                    {
                        _refreshTrigger.OnNext(new BatteryStateData(Side.Right, obs.Right));
                    }
                });
            return Task.CompletedTask;
        }

        private IObservable<HiData<BatteryRawData>> ReadNonCorruptedBatteryData()
        {
            return Observable.Create<HiData<BatteryRawData>>(async observer =>
            {
                var readResult = await _commandExecutor.ExecuteAsync<IGetBatteryDataCommand, Unit, HiData<BatteryRawData>>(Unit.Default);
                if (readResult is { ResultType: ResultType.Success, Result: not null })
                {
                    observer.OnNext(readResult.Result);
                }

                // A successful corrupted reading is emitted first and then followed by an error.
                // The error makes RetryWhen read again five seconds later.
                if ((IsCorrupted(readResult.Result?.Left) || IsCorrupted(readResult.Result?.Right)))
                {
                    observer.OnError(new Exception("Battery data was corrupted"));
                    return;
                }

                observer.OnCompleted();
            });
        }
        /// <summary>
        /// A null reading is never corrupted. A reading counts as corrupted only when both
        /// RemainingCharge and CurrentDraw are zero.
        /// </summary>
        internal static bool IsCorrupted(BatteryRawData? data)
        {
            return data is
            {
                RemainingCharge: 0,
                CurrentDraw: 0
            };
        }
        /// <summary>
        /// Only the named side changes. For example, with Left=a and Right=b, a Right update with
        /// null data gives Left=a and Right=null.
        /// </summary>
        private static HiData<BatteryRawData> UpdateBatteryState(HiData<BatteryRawData> currentState,
            BatteryStateData changeData)
        {
            return changeData.Side == Side.Left
                ? currentState with { Left = changeData.Data }
                : currentState with { Right = changeData.Data };
        }

        private IObservable<BatteryStateData> GetHiEventStream()
        {
            return _hiEventNotifier
                .OfType<BatteryStateEvent>()
                .Select(x => new BatteryStateData(x.Side,
                    new BatteryRawData(x.Level, x.RemainingCharge, x.CurrentDraw, x.BatteryLow, (bool?)x.IsDischarging == null ? (bool?)null : !(x.IsDischarging!).Value, x.ChargingDone)));
        }

        private IObservable<BatteryStateData> GetDisconnectStream(Side side)
        {
            // DistinctUntilChanged plus Where fire once for each transition into
            // DisconnectedStatus. Each firing clears that side's data.
            return _sessionStateTracker.Select(s => s.GetStatusForSide(side) is DisconnectedStatus)
                .DistinctUntilChanged()
                .Where(isDisconnected => isDisconnected)
                .Select(_ => new BatteryStateData(side, null));
        }

        private sealed record BatteryStateData(Side Side, BatteryRawData? Data);
    }
}
