/*
 * Keeps the battery-notification consents in line with the device's notification permission. Start
 * feeds the app's background flag through SwitchStream, using the permission snapshot and the
 * foreground check as the two streams. When the permission is seen to have changed, consents are
 * granted or withdrawn to match. At start, and whenever permission is already granted, the
 * LowBattery and TenPercent consents are switched on only if they were never set. EnableAsync
 * defers a grant until permission exists, by remembering the requested toggle.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Notifications;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Logpoints;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

public sealed class BatteryNotificationsConsentManager : IBatteryNotificationConsentManager, IAppReadyService
{
    private readonly IConsentStorage _consentStorage;
    private readonly IAppLifetimeEventsSource _lifetimeEventsSource;
    private readonly IConsentDefinitionProvider _consentDefinition;
    private readonly INotificationPermission _notificationPermission;
    private readonly Lazy<IBatteryNotificationsLogger> _batteryNotificationsLogger;

    /// <summary>
    /// Holds the last permission state recorded by the snapshot stream and starts as false.
    /// SentToForeground compares the current permission with it to notice changes made outside the
    /// app.
    /// </summary>
    private bool _beenPermissionGranted;
    /// <summary>
    /// Holds the consent the user tried to turn on while permission was missing. It is granted once
    /// permission is seen, and cleared when all consents are withdrawn.
    /// </summary>
    private ILocalSettingConsentDefinition? _chosenToggle;
    private IDisposable? _subscription;

    public BatteryNotificationsConsentManager(INotificationPermission notificationPermission,
        IConsentStorage consentStorage,
        IAppLifetimeEventsSource lifetimeEventsSource,
        IConsentDefinitionProvider consentDefinition,
        Lazy<IBatteryNotificationsLogger> batteryNotificationsLogger)
    {
        _notificationPermission = notificationPermission;
        _lifetimeEventsSource = lifetimeEventsSource;
        _consentStorage = consentStorage;
        _consentDefinition = consentDefinition;
        _batteryNotificationsLogger = batteryNotificationsLogger;
    }
    
    public void Start()
    {
        // FromAsync defers the call, so SentToForeground runs on each subscription instead of once
        // here.
        var inForeground = Observable.FromAsync(SentToForeground);

        var whenNotificationsGranted =
            Observable.FromAsync(IsNotificationPermissionGranted)
                .Do(isGranted => _beenPermissionGranted = isGranted)
                .Select(_ => Unit.Default);
        
        _subscription = _lifetimeEventsSource
            .IsInBackground
            .SwitchStream(isInBackground => isInBackground, whenNotificationsGranted, inForeground)
            .Subscribe();
        
        InitializeDefaultTogglesGranted();
    }

    public void Dispose()
    {
        // Stops only the lifecycle watch created by Start; before Start the subscription is null
        // and nothing happens.
        _subscription?.Dispose();
    }

    public async Task<bool?> IsEnabledAsync(
        BatteryNotificationType notificationType)
    {
        var status = await _consentStorage.IsGrantedAsync(GetConsentDefinition(notificationType));
        
        return status.ToNullableBool();
    }
    
    /// <summary>
    /// Without permission nothing is granted now: the consent is remembered and the rationale is
    /// shown. The grant happens later in SentToForeground, if permission has been given by then.
    /// </summary>
    public async Task EnableAsync(BatteryNotificationType notificationType)
    {
        var consentDefinition = GetConsentDefinition(notificationType);
        var isPermissionGranted = await IsNotificationPermissionGranted();
        if (isPermissionGranted)
        {
            await _consentStorage.GrantAsync(consentDefinition);
            await _batteryNotificationsLogger.Value.LogBatteryNotificationsChangedEventAsync(batteryNotificationsTriggeredBy: BatteryNotificationsTriggeredBy.StateChanged);
        }
        else
        {
            RequestNotificationPermission(consentDefinition);
        }
    }

    public async Task DisableAsync(BatteryNotificationType notificationType)
    {
        await _consentStorage.WithdrawAsync(GetConsentDefinition(notificationType));
        await _batteryNotificationsLogger.Value.LogBatteryNotificationsChangedEventAsync(batteryNotificationsTriggeredBy: BatteryNotificationsTriggeredBy.StateChanged);
    }

    private Task<bool> IsNotificationPermissionGranted()
    {
        return _notificationPermission.IsNotificationPermissionGranted();
    }
    
    private void RequestNotificationPermission(
        ILocalSettingConsentDefinition consentDefinitionProvider)
    {
        // Only the latest request is kept; an earlier remembered toggle is overwritten.
        _chosenToggle = consentDefinitionProvider;
        _notificationPermission.ShowPermissionRationale();
    }

    private async Task SentToForeground()
    {
        var isPermissionGranted = await IsNotificationPermissionGranted();

        // Only a change relative to the recorded state acts: false to true turns on the defaults
        // and the remembered toggle, and true to false withdraws everything. An unchanged state
        // does nothing.
        switch (_beenPermissionGranted)
        {
            case false when isPermissionGranted:
                await TurnOnConsentsAfterNotificationsPermissionGranted();
                break;
            case true when !isPermissionGranted:
                await TurnOffAllConsents();
                break;
        }
    }

    private async Task TurnOffAllConsents()
    {
        // Withdraws the consent for each enum value; values without their own mapping resolve to
        // the LowBattery consent.
        await Enum.GetValues(typeof(BatteryNotificationType))
            .OfType<BatteryNotificationType>()
            .ForEachAsync(notificationType => _consentStorage.WithdrawAsync(GetConsentDefinition(notificationType)));

        _chosenToggle = null;
        
        await _batteryNotificationsLogger.Value.LogBatteryNotificationsChangedEventAsync(batteryNotificationsTriggeredBy: BatteryNotificationsTriggeredBy.StateChanged);
    }

    private async Task TurnOnConsentsAfterNotificationsPermissionGranted()
    {
        // A consent the user has already answered either way is left alone; only NotShowed ones
        // are granted.
        await EnableIfNeverSet(GetConsentDefinition(BatteryNotificationType.LowBattery));
        await EnableIfNeverSet(GetConsentDefinition(BatteryNotificationType.TenPercent));
            
        if (_chosenToggle != null)
        {
            await _consentStorage.GrantAsync(_chosenToggle);
        }
        
        await _batteryNotificationsLogger.Value.LogBatteryNotificationsChangedEventAsync(batteryNotificationsTriggeredBy: BatteryNotificationsTriggeredBy.StateChanged);
    }
    
    private void InitializeDefaultTogglesGranted()
    {
        // Defaults are granted at start only when permission already exists; the two grant checks
        // run merged as one subscription.
        Observable
            .FromAsync(IsNotificationPermissionGranted)
            .SwitchStream(
                isNotificationPermissionGranted => isNotificationPermissionGranted,
                _ => Observable.Merge(GrantIfNeverSet(GetConsentDefinition(BatteryNotificationType.LowBattery)), 
                                                                GrantIfNeverSet(GetConsentDefinition(BatteryNotificationType.TenPercent))))
            .Subscribe();
    }

    private ILocalSettingConsentDefinition GetConsentDefinition(BatteryNotificationType notificationType)
    {
        // LowBattery and any unlisted value share the default branch, so both map to
        // LowBatteryNotificationConsent.
        return notificationType switch
        {
            BatteryNotificationType.FiftyPercent => _consentDefinition.FiftyPercentBatteryNotificationConsent,
            BatteryNotificationType.ThirtyPercent => _consentDefinition.ThirtyPercentBatteryNotificationConsent,
            BatteryNotificationType.TwentyPercent => _consentDefinition.TwentyPercentBatteryNotificationConsent,
            BatteryNotificationType.TenPercent => _consentDefinition.TenPercentBatteryNotificationConsent,
            _ => _consentDefinition.LowBatteryNotificationConsent
        };
    }

    private async Task EnableIfNeverSet(ILocalSettingConsentDefinition consentDefinition)
    {
        var status = await _consentStorage.IsGrantedAsync(consentDefinition);
        if (status == ConsentStatus.NotShowed)
        {
            await _consentStorage.GrantAsync(consentDefinition);
        }
    }
    
    private IObservable<ConsentStatus> GrantIfNeverSet(ILocalSettingConsentDefinition consentDefinition)
    {
        // Nothing runs until the result is subscribed. A consent whose status is not NotShowed is
        // filtered out and never granted.
        return Observable
            .FromAsync(() => _consentStorage.IsGrantedAsync(consentDefinition))
            .Where(status => status == ConsentStatus.NotShowed)
            .DoAsync(_ => _consentStorage.GrantAsync(consentDefinition));
    }
}
