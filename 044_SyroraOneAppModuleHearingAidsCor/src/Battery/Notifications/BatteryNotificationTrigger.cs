/*
 * Watches battery level updates and raises local notifications per hearing-aid side when a level
 * reaches set thresholds and the matching consent is enabled. Start subscribes only when the text
 * battery notification feature toggle is on; otherwise nothing is observed and Dispose does
 * nothing. Each tracker update is checked separately for left and right. A missing side level
 * removes that side's notification. Otherwise a threshold notification chosen by battery type is
 * tried, then a low-battery or ten-percent one chosen by protocol. Repeats are suppressed by the
 * dispatcher, which shows each type once per side until that side is cleared.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

public sealed class BatteryNotificationTrigger : IAppReadyService
{
    private readonly IBatteryLevelsTracker _batteryDataTracker;
    private readonly ILocalFeatureToggles _featureToggles;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IBatteryNotificationsDispatcher _batteryNotificationsDispatcher;
    private readonly IBatteryNotificationConsentManager _notificationConsentManager;
    private IDisposable? _subscription;
    private const int FiftyPercentThreshold = 50;
    private const int ThirtyPercentThreshold = 30;
    private const int TwentyPercentThreshold = 20;
    private const int TenPercentThreshold = 10;

    public BatteryNotificationTrigger(
        IBatteryLevelsTracker batteryDataTracker,
        ILocalFeatureToggles featureToggles,
        ISessionStateTracker sessionStateTracker,
        IBatteryNotificationsDispatcher batteryNotificationsDispatcher,
        IBatteryNotificationConsentManager notificationConsentManager)
    {
        _batteryDataTracker = batteryDataTracker;
        _featureToggles = featureToggles;
        _sessionStateTracker = sessionStateTracker;
        _batteryNotificationsDispatcher = batteryNotificationsDispatcher;
        _notificationConsentManager = notificationConsentManager;
    }

    public void Start()
    {
        _subscription = Subscribe();
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    /// <summary>
    /// Both observables read the same tracker, so each emission yields two checks, one per side.
    /// Returning null when the toggle is off leaves _subscription null for Dispose's
    /// null-conditional call.
    /// </summary>
    private IDisposable? Subscribe()
    {
        return _featureToggles.IsTextBatteryNotificationEnabled ?
            Observable.Merge(
                CreateBatteryObservable(Side.Left),
                CreateBatteryObservable(Side.Right))
            .Subscribe() : null;
    }

    private IObservable<Unit> CreateBatteryObservable(Side side)
    {
        return _batteryDataTracker
            .Select(s => (side, s.GetDataForSide(side)!))
            .DoAsync(CheckBatteryLevel)
            .Select(_ => Unit.Default);
    }

    private async Task CheckBatteryLevel((Side side, BatteryLevel? batteryLevel) data)
    {
        // A side with no battery data loses its notification, and the dispatcher's record for that
        // side is reset, so every type can be shown again for it.
        if (data.batteryLevel is null)
        {
            _batteryNotificationsDispatcher.RemoveBatteryNotification(data.side);
            return;
        }

        var level = data.batteryLevel.Percentage!.Value;
        var isLow = this.CheckIfBatteryIsLow(data.batteryLevel);
        bool isRechargeable = this.CheckIfIsRechargeable();
        bool isGatt = this.CheckIfIsGatt();
        
        // The threshold notification is tried first and the low-battery check below runs afterward
        // regardless of branch. One update can therefore show two types for a side. For example, a
        // non-GATT disposable battery at 25% with IsLow set and both consents granted shows
        // ThirtyPercent, then LowBattery.
        if (isRechargeable)
        {
            await this.DisplayNotificationForRechargeableBattery(data, level);
        }
        else
        {
            await this.DisplayNotificationForExchangeableBattery(data, level);
        }

        await this.DisplayLowBatteryNotification(data, isGatt, level, isLow, isRechargeable);
    }

    private bool CheckIfIsRechargeable()
    {
        return _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType() is BatteryType.Rechargeable;
    }

    private bool CheckIfIsGatt()
    {
         return _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.GATT;
    }

    private bool CheckIfBatteryIsLow(BatteryLevel? batteryLevel)
    {
        // A null level counts as not low.
        return batteryLevel?.IsLow ?? false;
    }

    private async Task DisplayLowBatteryNotification((Side side, BatteryLevel? batteryLevel) data, bool isGatt, int level, bool isLow, bool isRechargeable)
    {
        var batteryType = isRechargeable ? BatteryType.Rechargeable : BatteryType.Disposable;
        // The branches split on protocol: GATT uses the numeric ten-percent threshold and other
        // protocols use the device's IsLow flag. Consent is awaited only after the other
        // conditions pass, because && short-circuits. For example, GATT at 8% with TenPercent
        // granted shows TenPercent. At 8% without that consent nothing is shown, since the else
        // branch needs a non-GATT protocol.
        if (isGatt && level <= TenPercentThreshold && await this.IsGranted(BatteryNotificationType.TenPercent))
        {
            this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.TenPercent, batteryType);
        }
        else if (!isGatt && isLow && await this.IsGranted(BatteryNotificationType.LowBattery))
        {
            this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.LowBattery, batteryType);
        }
    }

    private async Task DisplayNotificationForExchangeableBattery((Side side, BatteryLevel? batteryLevel) data, int level)
    {
        // The half-open bands (30,50], (20,30] and (10,20] do not overlap, so at most one branch
        // can match, and at 10% or below nothing is shown here. For example, 25% falls in (20,30]
        // and shows ThirtyPercent if that consent is granted.
        if (level <= FiftyPercentThreshold && level > ThirtyPercentThreshold && await this.IsGranted(BatteryNotificationType.FiftyPercent))
        {
            this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.FiftyPercent, BatteryType.Disposable);
        }
        else if (level <= ThirtyPercentThreshold && level > TwentyPercentThreshold && await this.IsGranted(BatteryNotificationType.ThirtyPercent))
        {
            this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.ThirtyPercent, BatteryType.Disposable);
        }
        else if (level <= TwentyPercentThreshold && level > TenPercentThreshold && await this.IsGranted(BatteryNotificationType.TwentyPercent))
        {
            this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.TwentyPercent, BatteryType.Disposable);
        }
    }

    private async Task DisplayNotificationForRechargeableBattery((Side side, BatteryLevel? batteryLevel) data, int level)
    {
        // Rechargeable levels match only the exact values 50, 30 and 20, unlike the exchangeable
        // bands, so 49% shows nothing. A case whose when clause is false matches nothing, and no
        // notification is shown.
        switch (level)
        {
            case ThirtyPercentThreshold when await this.IsGranted(BatteryNotificationType.ThirtyPercent):
                this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.ThirtyPercent, BatteryType.Rechargeable);
                break;
            case TwentyPercentThreshold when await this.IsGranted(BatteryNotificationType.TwentyPercent):
                this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.TwentyPercent, BatteryType.Rechargeable);
                break;
            case FiftyPercentThreshold when await this.IsGranted(BatteryNotificationType.FiftyPercent):
                this.DisplayNotification(data.side, BatteryNotificationTypeForMessage.FiftyPercent, BatteryType.Rechargeable);
                break;
        }
    }

    private async Task<bool> IsGranted(BatteryNotificationType notificationType)
    {
        // A null consent state counts as not granted.
        return await _notificationConsentManager.IsEnabledAsync(notificationType) ?? false;
    }

    private void DisplayNotification(Side side, BatteryNotificationTypeForMessage type, BatteryType batteryType)
    {
        _batteryNotificationsDispatcher.DisplayNotification(side, type, batteryType);
    }
}
