/*
 * Publishes the latest left and right battery readings as one shared stream. Each side merges
 * three sources: a full battery read, a reading from that side's BatteryStateEvent notifications,
 * and a null when that side has no selected instrument or is disconnected. The full read runs when
 * the session moves to ActivatedStatus, or when Refresh is called while activated. The two sides
 * are joined with CombineLatest, and a single underlying subscription is shared, with the last
 * pair replayed to later subscribers.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.Nullable;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

internal sealed class RawBatteryDataTracker : IRawBatteryDataTracker
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly IHiEventNotifier _hiEventNotifier;
    private readonly IAppLogger<RawBatteryDataTracker> _logger;
    private readonly IScheduler _delayScheduler;
    private readonly IObservable<HiData<BatteryRawData>> _readBatteryOnActivated;
    private readonly IObservable<HiData<BatteryRawData>> _rawData;
    /// <summary>
    /// Feeds Refresh requests into the same read pipeline that activation changes use.
    /// </summary>
    private readonly ISubject<Unit> _refresh = new Subject<Unit>();

    public RawBatteryDataTracker(
        ISessionStateTracker sessionStateTracker,
        IHiCommandExecutor commandExecutor,
        IHiEventNotifier hiEventNotifier,
        IAppLogger<RawBatteryDataTracker> logger,
        IScheduler? delayScheduler = null)
    {
        _sessionStateTracker = sessionStateTracker;
        _commandExecutor = commandExecutor;
        _hiEventNotifier = hiEventNotifier;
        _logger = logger;
        // Only the retry delay runs on this scheduler, which defaults to the task pool.
        _delayScheduler = delayScheduler ?? TaskPoolScheduler.Default;

        // Built once and shared, so a single command result serves both the left and the right
        // stream.
        _readBatteryOnActivated = ReadBatteryOnActivated();
        // Replay(1).AutoConnect(1) connects on the first subscriber and never disconnects, so
        // later subscribers get the last pair at once.
        _rawData = CreateBatteryObservable(Side.Left)
            .CombineLatest(
                CreateBatteryObservable(Side.Right),
                (left, right) => new HiData<BatteryRawData>(left, right))
            .Replay(1)
            .AutoConnect(1);
    }

    public IDisposable Subscribe(IObserver<HiData<BatteryRawData>> observer)
    {
        return _rawData.Subscribe(observer);
    }

    public void Refresh()
    {
        // A request made while no status is exactly ActivatedStatus is dropped, not queued.
        if (_sessionStateTracker.CurrentState.AnyStatusIsExactly(typeof(ActivatedStatus)))
        {
            _refresh.OnNext(Unit.Default);
        }
    }

    private IObservable<BatteryRawData?> CreateBatteryObservable(Side side)
    {
        // StartWithNull gives each side an initial value, so the combined stream can emit before
        // any reading arrives.
        return _readBatteryOnActivated.Select(s => s.GetDataForSide(side))
            .Merge(CreateOneSideHiBatteryLevelObservable(side))
            .Merge(ClearDataOnDisconnect(side))
            .StartWithNull();
    }

    private IObservable<HiData<BatteryRawData>> ReadBatteryOnActivated()
    {
        return _sessionStateTracker
            .DistinctUntilChanged(new ConnectionStatusSessionStateComparer())
            .PairWithPrevious()
            .Where(s => s.DetectChangeTo<ActivatedStatus>())
            .Select(_ => Unit.Default)
            .Merge(_refresh)
            .SelectMany(ReadBatteryData())
            .Do(LogBatteryData)
            .Replay(1)
            .AutoConnect(1);
    }

    private IObservable<BatteryRawData> CreateOneSideHiBatteryLevelObservable(Side side)
    {
        return _hiEventNotifier.OfType<BatteryStateEvent>()
            .OfSide(side)
            .Select(x => new BatteryRawData(x.Level, x.RemainingCharge, x.CurrentDraw, x.BatteryLow, !x.IsDischarging, x.ChargingDone))
            .Do(data => LogBatteryData(data, side));
    }

    private IObservable<BatteryRawData?> ClearDataOnDisconnect(Side side)
    {
        return _sessionStateTracker
            .Select(state => side == Side.Left
                ? state.SelectedHearingInstruments.Left == null || state.LeftConnectionStatus.Is<DisconnectedStatus>()
                : state.SelectedHearingInstruments.Right == null || state.RightConnectionStatus.Is<DisconnectedStatus>())
            .DistinctUntilChanged()
            .Where(s => s)
            .Select(_ => (BatteryRawData?)null);
    }

    private IObservable<HiData<BatteryRawData>> ReadBatteryData()
    {
        var observable = Observable.Create<HiData<BatteryRawData>>(async observer =>
        {
            var result = await _commandExecutor.ExecuteAsync<IGetBatteryDataCommand, Unit, HiData<BatteryRawData>>(Unit.Default);
            // A failed command or a null result emits nothing, and if neither side is corrupted
            // the read just completes.
            if (result is { ResultType: ResultType.Success, Result: not null })
            {
                observer.OnNext(result.Result);
            }

            // Corrupted data has already been emitted above, before this error triggers a retry.
            if (IsBatteryDataCorrupted(result.Result?.Left) || IsBatteryDataCorrupted(result.Result?.Right))
            {
                observer.OnError(new Exception("Battery data was corrupted"));
            }
            else
            {
                observer.OnCompleted();
            }
        });

        // Take limits emitted values, not attempts. If the data is corrupted every time, each
        // attempt emits and then retries after 5 s, so the read ends after the 12th value, about
        // 55 s in.
        return observable.RetryWhen(error => error.Delay(TimeSpan.FromSeconds(5), _delayScheduler)).Take(12);
    }

    private void LogBatteryData(HiData<BatteryRawData> hiData)
    {
        LogBatteryData(hiData.Left, Side.Left);
        LogBatteryData(hiData.Right, Side.Right);
    }

    private void LogBatteryData(BatteryRawData? data, Side side)
    {
        data.Execute(x => _logger.Debug(
            "Read battery data: Side {side}, Level: {Level}%, RemainingCharge: {RemainingCharge}, CurrentDraw: {CurrentDraw}, BatteryLow: {BatteryLow}, Charging: {Charging}, ChargingDone: {ChargingDone}",
            side,
            x.Level,
            x.RemainingCharge,
            x.CurrentDraw,
            x.BatteryLow,
            x.Charging,
            x.ChargingDone));
    }

    internal static bool IsBatteryDataCorrupted(BatteryRawData? data)
    {
        // Null data is not corrupted, but data with both RemainingCharge and CurrentDraw at zero
        // is.
        return data is { RemainingCharge: 0, CurrentDraw: 0 };
    }
}
