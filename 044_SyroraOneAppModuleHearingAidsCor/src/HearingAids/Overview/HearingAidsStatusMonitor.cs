/*
 * Keeps a HearingAidsBindable in step with the session state and the battery trackers for the left
 * and right hearing aids. StartMonitoring subscribes to three sources: session-state changes set
 * each side's state, name and model and then the combined flags, while battery-level and
 * battery-time updates write straight into the per-side bindables. StopMonitoring disposes those
 * subscriptions and clears both sides' battery time, and the monitor can be started again
 * afterwards.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using ReactiveUI;
using System.Reactive.Disposables;
using Syrora.OneApp.Module.HearingAids.Core.Battery;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview
{
    public sealed class HearingAidsStatusMonitor : ReactiveObject, IHearingAidsStatusMonitor
    {
        public HearingAidsBindable HearingAidsBindable { get; }

        private readonly ISessionStateTracker sessionStateTracker;
        private readonly IBatteryLevelsTracker batteryLevelsTracker;
        private readonly IBatteryDisplayTimeTracker batteryTimeTracker;
        private readonly IAppLogger<HearingAidsStatusMonitor> logger;
        /// <summary>
        /// Holds the three active subscriptions; Clear disposes them but leaves the container
        /// usable for the next Subscribe.
        /// </summary>
        private readonly CompositeDisposable _subscriptions;

        public HearingAidsStatusMonitor(
            ISessionStateTracker sessionStateTracker,
            IBatteryLevelsTracker batteryLevelsTracker,
            IBatteryDisplayTimeTracker batteryTimeTracker,
            IAppLogger<HearingAidsStatusMonitor> logger)
        {
            this.sessionStateTracker = sessionStateTracker;
            this.batteryLevelsTracker = batteryLevelsTracker;
            this.batteryTimeTracker = batteryTimeTracker;
            this.logger = logger;

            _subscriptions = new();
            HearingAidsBindable = new HearingAidsBindable();
        }

        /// <summary>
        /// Calling this while already monitoring does not add duplicate subscriptions, because
        /// Subscribe first clears the existing ones.
        /// </summary>
        public void StartMonitoring() => Subscribe();
        public void StopMonitoring() => Unsubscribe();

        private void Subscribe()
        {
            Unsubscribe();

            // Session-state updates are handled on the task pool; the two battery subscriptions
            // have no ObserveOn and run on whichever thread their trackers emit.
            _subscriptions.Add(sessionStateTracker
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Subscribe(UpdateState));

            _subscriptions.Add(SubscribeBatteryLevel());
            _subscriptions.Add(SubscribeBatteryTime());
        }

        private void Unsubscribe()
        {
            // Disposing the subscriptions stops all further updates, but battery levels keep their
            // last values.
            _subscriptions.Clear();
            ResetBatteryTime(HearingAidsBindable.Left);
            ResetBatteryTime(HearingAidsBindable.Right);
        }

        /// <summary>
        /// Both sides are updated before the combined flags, because UpdateHearingAidsState reads
        /// the per-side values just written.
        /// </summary>
        private void UpdateState(ISessionState sessionState)
        {
            UpdateHearingAidState(
                hearingAidBindable: HearingAidsBindable.Left,
                hearingInstrument: sessionState.SelectedHearingInstruments.Left,
                connectionStatus: sessionState.LeftConnectionStatus);

            UpdateHearingAidState(
                hearingAidBindable: HearingAidsBindable.Right,
                hearingInstrument: sessionState.SelectedHearingInstruments.Right,
                connectionStatus: sessionState.RightConnectionStatus);

            UpdateHearingAidsState();
        }

        private void UpdateHearingAidsState()
        {
            // The left name wins when present; for example, with the left side unpaired (name
            // null) and the right named, the right name is used, and with both null the result is
            // empty.
            HearingAidsBindable.Name = HearingAidsBindable.Left.Name ?? HearingAidsBindable.Right.Name ?? string.Empty;
            HearingAidsBindable.AnyHiPaired = HearingAidsBindable.Left.IsPaired() || HearingAidsBindable.Right.IsPaired();
            HearingAidsBindable.AnyHiIncompatible = IsAny(HiState.Incompatible);
            // Battery time is shown only when at least one side is Activated and the tracker
            // reports support.
            HearingAidsBindable.BatteryTimeSupported = IsAny(HiState.Activated) && batteryTimeTracker.IsSupported();

            bool IsAny(HiState desiredState) =>
                HearingAidsBindable.Left.State == desiredState || HearingAidsBindable.Right.State == desiredState;
        }

        private static void UpdateHearingAidState(
            HearingAidBindable hearingAidBindable,
            IHearingInstrument? hearingInstrument,
            ConnectionStatus connectionStatus)
        {
            // A null status means Unpaired, a charger status splits on ChargingDone, and any other
            // status type falls to Disconnected.
            hearingAidBindable.State = connectionStatus switch
            {
                null => HiState.Unpaired,
                InChargerStatus s => s.ChargingDone ? HiState.FullyCharged : HiState.Charging,
                ActivatedStatus => HiState.Activated,
                IncompatibleStatus => HiState.Incompatible,
                _ => HiState.Disconnected
            };

            // This keeps battery time present only for Activated sides, matching the
            // BatteryTimeSupported rule.
            if (hearingAidBindable.State != HiState.Activated)
            {
                ResetBatteryTime(hearingAidBindable);
            }

            // Name and model are copied only for a paired side with a known instrument; otherwise
            // they are cleared so stale values do not remain.
            if (hearingAidBindable.State != HiState.Unpaired && hearingInstrument is not null)
            {
                hearingAidBindable.Name = hearingInstrument.Name;
                hearingAidBindable.Model = hearingInstrument.Model;
            }
            else
            {
                hearingAidBindable.Name = null;
                hearingAidBindable.Model = null;
            }
        }

        private static void ResetBatteryTime(HearingAidBindable bindable)
        {
            bindable.BatteryTimeLeft = null;
        }

        private IDisposable SubscribeBatteryLevel()
        {
            // Each emission is logged before it is applied.
            return batteryLevelsTracker
                .Do(data => logger.Debug("Battery levels updated: left: {Left}, right: {Right}", [data.Left, data.Right]))
                .Subscribe(data =>
                {
                    // A missing percentage leaves the previous level in place instead of clearing
                    // it.
                    if (data.Left?.Percentage is { } leftPercentage)
                    {
                        HearingAidsBindable.Left.BatteryLevel = leftPercentage;
                    }

                    if (data.Right?.Percentage is { } rightPercentage)
                    {
                        HearingAidsBindable.Right.BatteryLevel = rightPercentage;
                    }
                });
        }

        private IDisposable SubscribeBatteryTime()
        {
            return batteryTimeTracker
                .Do(data => logger.Debug("Battery time updated: left: {Left}, right: {Right}", [data.Left, data.Right]))
                .Subscribe(data =>
                {
                    // Both sides are assigned as received, so a null value clears that side's
                    // time.
                    HearingAidsBindable.Left.BatteryTimeLeft = data.Left;
                    HearingAidsBindable.Right.BatteryTimeLeft = data.Right;
                });
        }
    }
}
