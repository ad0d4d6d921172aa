/*
 * Exposes the low-battery notification consent as a battery toggle whose reading, granting and
 * withdrawing all use the LowBattery key of the consent manager. BatteryNotificationTrigger checks
 * this key only for non-GATT protocols, where the device's IsLow flag decides. The settings
 * screen's predicate rejects this toggle for GATT instruments. Unlike the percentage toggles, it
 * has a localized description.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;

public sealed class LowBatteryNotificationToggleConsent : IToggleConsent
{
    private readonly ILocalizer _localizer;
    private readonly IBatteryNotificationConsentManager _batteryNotificationConsentManager;

    public LowBatteryNotificationToggleConsent(
        ILocalizer localizer,
        IBatteryNotificationConsentManager batteryNotificationConsentManager)
    {
        _localizer = localizer;
        _batteryNotificationConsentManager = batteryNotificationConsentManager;
    }

    public string Title => _localizer.GetString("ToggleConsent_LowBatteryNotificationConsentTitle");

    public string Description => _localizer.GetString("BatteryCommon_LowBatteryDescription");

    public Guid OrderingKey => ToggleConsentsOrderingIds.LowBatteryNotificationConsentOrderId;

    public ToggleViabilities Viabilities => ToggleViabilities.Battery;

    /// <summary>
    /// Support is reported unconditionally; the protocol filtering happens in the settings screen
    /// instead.
    /// </summary>
    public Task<bool> IsFeatureSupported() => Task.FromResult(true);

    public Task<bool?> IsGrantedAsync() => _batteryNotificationConsentManager.IsEnabledAsync(BatteryNotificationType.LowBattery);
    
    public Task StartGrantFlowAsync() => _batteryNotificationConsentManager.EnableAsync(BatteryNotificationType.LowBattery);

    public Task StartWithdrawFlowAsync() => _batteryNotificationConsentManager.DisableAsync(BatteryNotificationType.LowBattery);
}
