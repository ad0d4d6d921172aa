/*
 * Builds battery-state analytics events for each hearing-aid side from the raw battery and
 * time-left trackers. Per-side streams are reduced to changes and merged for left and right. The
 * time-left value is joined in only when the time tracker reports support. Start stores the
 * resulting subscription and Dispose releases it.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Logpoints
{
    internal sealed partial class BatteryAnalyticsLogger : IAppStartService, IDisposable
    {
        private readonly ISessionStateTracker _sessionStateTracker;
        private readonly IRawBatteryDataTracker _batteryDataTracker;
        private readonly IBatteryTimeTracker _batteryTimeTracker;
        private readonly IHearingAidsEventLogger _eventLogger;
        /// <summary>
        /// Holds the subscription made by Start, and stays null until Start runs.
        /// </summary>
        private IDisposable _subscription;

        public BatteryAnalyticsLogger(
            ISessionStateTracker sessionStateTracker,
            IRawBatteryDataTracker batteryDataTracker,
            IBatteryTimeTracker batteryTimeTracker,
            IHearingAidsEventLogger eventLogger)
        {
            _sessionStateTracker = sessionStateTracker;
            _batteryDataTracker = batteryDataTracker;
            _batteryTimeTracker = batteryTimeTracker;
            _eventLogger = eventLogger;
        }

        public void Start()
        {
            _subscription = SubscribeTelemetry();
        }

        public void Dispose()
        {
            // A Dispose before Start does nothing, because _subscription is still null.
            _subscription?.Dispose();
        }


        private IObservable<BatteryStateChangedEventData> GetBatteryStateChangedDataSource()
        {
            // Support is read once, when the source is built, so a later change in support does
            // not switch the source.
            if (!_batteryTimeTracker.IsSupported())
            {
                return Observable.Merge(
                    GetEventSourceWithoutTimeLeft(Side.Left),
                    GetEventSourceWithoutTimeLeft(Side.Right));
            }

            return Observable.Merge(
                GetEventSourceWithTimeLeft(Side.Left),
                GetEventSourceWithTimeLeft(Side.Right));
        }

        private IObservable<BatteryStateChangedEventData> GetEventSourceWithTimeLeft(Side side)
        {
            // CombineLatest pairs the latest distinct level with the latest distinct time left,
            // and no event is produced until both sides of the pair exist.
            return GetRawDataForSide(side)
                .CombineLatest(GetTimeLeftForSide(side), (level, timeLeft) => (level, timeLeft))
                .Select(data => CreateBatteryChangeEvent(side, data.Item1, data.Item2));
        }

        private IObservable<BatteryStateChangedEventData> GetEventSourceWithoutTimeLeft(Side side)
        {
            return GetRawDataForSide(side)
                .Select(data => CreateBatteryChangeEvent(side, data));
        }

        /// <summary>
        /// Readings are deduplicated by Level alone, so a change in other fields at an unchanged
        /// level is dropped. For example, 80 then 80 with a new charging flag yields one event.
        /// </summary>
        private IObservable<BatteryRawData> GetRawDataForSide(Side side)
        {
            return _batteryDataTracker
                .Select(d => d.GetDataForSide(side))
                .WithValue()
                .DistinctUntilChanged(d => d?.Level);
        }

        /// <summary>
        /// Deduplicated by whole TotalMinutes value: 90.0 followed by 90.0 emits once, while 90.5
        /// would emit again.
        /// </summary>
        private IObservable<TimeSpan> GetTimeLeftForSide(Side side)
        {
            return _batteryTimeTracker
                .Select(d => d.GetDataForSide(side))
                .WithValue()
                .DistinctUntilChanged(d => d.TotalMinutes);
        }

        /// <summary>
        /// timeLeft stays null for sources without time left. A null Charging value passes through
        /// as null; otherwise it is negated before being stored in the event.
        /// </summary>
        private BatteryStateChangedEventData CreateBatteryChangeEvent(Side side, BatteryRawData data, TimeSpan? timeLeft = null)
        {
            return new BatteryStateChangedEventData(
                side,
                data.Level,
                data.RemainingCharge,
                data.BatteryLow,
                data.Charging is { } charging ? !charging : null,
                data.CurrentDraw,
                timeLeft);
        }
    }
}
