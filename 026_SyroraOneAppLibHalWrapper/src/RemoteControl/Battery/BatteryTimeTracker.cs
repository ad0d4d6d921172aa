/*
 * Estimates remaining battery time for the left and right hearing instruments and publishes both
 * values as one pair. Session state decides, for each side, whether a calculation runs. While a
 * side is activated, a delay built from its pairing timer passes first. After that, each battery
 * reading gives charge divided by current draw as hours, or null when the reading can't be used.
 * IsSupported is a separate check and does not gate the stream.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery
{
    internal sealed class BatteryTimeTracker : IBatteryTimeTracker
    {
        private readonly ILocalFeatureToggles _featureToggles;
        private readonly ISessionStateTracker _sessionStateTracker;
        private readonly IUtlSupportController _utlSupportController;
        private readonly IObservable<HiData<TimeSpan?>> _source;
        private readonly IScheduler _scheduler;

        /// <summary>
        /// Extra delay added to support the v1.0 implementation
        /// </summary>
        private const uint BatteryCalculationDelayOffsetV1V0 = 60;

        /// <summary>
        /// Extra delay added to support the v2.0 implementation
        /// </summary>
        private const uint BatteryCalculationDelayOffsetV2V0 = 5 * 60;

        public BatteryTimeTracker(
            ILocalFeatureToggles featureToggles,
            ISessionStateTracker sessionStateTracker,
            IBatteryManager batteryManager,
            IUtlSupportController utlSupportController,
            IAppLogger<BatteryTimeTracker> appLogger,
            IScheduler? scheduler = null)
        {
            _featureToggles = featureToggles;
            _sessionStateTracker = sessionStateTracker;
            _utlSupportController = utlSupportController;
            // The delay in DelayRawBatteryTimeCheck runs on this scheduler, which falls back to
            // the task pool scheduler when none is supplied.
            _scheduler = scheduler ?? TaskPoolScheduler.Default;
            var leftCalculator = CreateTimeCalculation(batteryManager.BatteryDataStream.Left(), Side.Left);
            var rightCalculator = CreateTimeCalculation(batteryManager.BatteryDataStream.Right(), Side.Right);
            // CombineLatest emits nothing until both sides have produced a value. Replay(1) with
            // AutoConnect(0) connects here, before any subscriber exists, and hands the latest
            // pair to each new subscriber.
            _source = leftCalculator.CombineLatest(rightCalculator, (l, r) => new HiData<TimeSpan?>(l, r))
                .Do(data => appLogger.Debug("Calculated remaining time {time}", data))
                .Replay(1)
                .AutoConnect(0);
        }

        public IDisposable Subscribe(IObserver<HiData<TimeSpan?>> observer)
        {
            return _source.Subscribe(observer);
        }
        
        /// <summary>
        /// All three conditions must hold, and the current session state is read on every call.
        /// </summary>
        public bool IsSupported()
        {
            // Dependent on if tracking is supported on instrument, instrument state, and toggle.
            var isSupported = _featureToggles.BatteryTimeCalculationEnabled
                              && _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.Remote
                              && _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType() == BatteryType.Disposable;
            return isSupported;
        }
        
        private IObservable<TimeSpan?> CreateTimeCalculation(IObservable<BatteryRawData?> source, Side side)
        {
            // Only changes in this side's connection status restart the calculation, using the
            // pairing timer from the state that brought the change. A status of exactly
            // ActivatedStatus picks the delayed check, and any other status gives a single null.
            var switcher = _sessionStateTracker
                .Select(state => side != Side.Left
                    ? (state.RightConnectionStatus, state.SelectedHearingInstruments.Right?.IdentificationData.PairingTimer)
                    : (state.LeftConnectionStatus, state.SelectedHearingInstruments.Left?.IdentificationData.PairingTimer))
                .DistinctUntilChanged(s => s.Item1)
                .SwitchStream(data => data.Item1.IsStatusExactly<ActivatedStatus>(),
                    data => DelayRawBatteryTimeCheck(source, data.Item2), Observable.Return(default(TimeSpan?)));

            return switcher;
        }

        private IObservable<TimeSpan?> DelayRawBatteryTimeCheck(IObservable<BatteryRawData?> source, uint? pairingTimer)
        {
            // Determine which battery implementation does tracker support
            var batteryCalculationDelayOffset = _utlSupportController.ServiceSupported("battery", new Version(2, 0))
                ? BatteryCalculationDelayOffsetV2V0
                : BatteryCalculationDelayOffsetV1V0;

            // A positive timer gets the offset added. For example, 120 s gives 420 s when battery
            // service 2.0 is supported and 180 s when it isn't. A zero timer stays zero, and a
            // null timer converts to a zero-second delay.
            var timerDelaySec = pairingTimer > 0 ? (pairingTimer + batteryCalculationDelayOffset) : pairingTimer;
            // The null is emitted only when the delay ends, and live readings follow after it, so
            // this side reports nothing during the wait.
            return Observable.Return(default(TimeSpan?))
                .Delay(TimeSpan.FromSeconds(Convert.ToDouble(timerDelaySec)), _scheduler)
                .Concat(CheckRawBatteryTime(source));
        }


        /// <summary>
        /// For example, a charge of 30 and a draw of 10 give 3 hours. The null-forgiving operators
        /// rely on CheckRawBatteryTime having filtered the reading.
        /// </summary>
        private static IObservable<TimeSpan?> TrackRemainingTime(BatteryRawData? data) => Observable.Return(data)
            .Select(rawData => rawData!.RemainingCharge!.Value / (double)rawData.CurrentDraw!.Value)
            .Select(timeLeft => (TimeSpan?)TimeSpan.FromHours(timeLeft));

        /// <summary>
        /// A reading without a remaining charge, or with a draw of zero or less, gives null, which
        /// also keeps the division away from zero.
        /// </summary>
        private static IObservable<TimeSpan?> CheckRawBatteryTime(IObservable<BatteryRawData?> source) => source
            .SwitchStream(
                data => data is {RemainingCharge: not null, CurrentDraw: > 0},
                TrackRemainingTime,
                Observable.Return(default(TimeSpan?)));
    }
}
