/*
 * Exposes the ten-percent battery notification consent as a battery toggle, routing its state,
 * grant and withdraw to the consent manager under TenPercent. BatteryNotificationTrigger checks
 * this key only for GATT instruments at or below ten percent. The settings screen's predicate
 * rejects this toggle for other protocols. The title is localized and the description is empty.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;

public class TenPercentBatteryNotificationToggleConsent : IToggleConsent
{
    private readonly ILocalizer _localizer;
    private readonly IBatteryNotificationConsentManager _batteryNotificationConsentManager;

    public TenPercentBatteryNotificationToggleConsent(
        ILocalizer localizer,
        IBatteryNotificationConsentManager batteryNotificationConsentManager)
    {
        _localizer = localizer;
        _batteryNotificationConsentManager = batteryNotificationConsentManager;
    }

    public string Title => _localizer.GetString("ToggleConsent_TenPercentBatteryNotificationConsentTitle");

    public string Description => string.Empty;

    public Guid OrderingKey => ToggleConsentsOrderingIds.TenPercentBatteryNotificationConsentOrderId;

    public ToggleViabilities Viabilities => ToggleViabilities.Battery;

    public Task<bool> IsFeatureSupported() => Task.FromResult(true);

    /// <summary>
    /// A null state is returned as is; the trigger reads null as not granted, so no ten-percent
    /// notification is shown.
    /// </summary>
    public Task<bool?> IsGrantedAsync() => _batteryNotificationConsentManager.IsEnabledAsync(BatteryNotificationType.TenPercent);

    public Task StartGrantFlowAsync() => _batteryNotificationConsentManager.EnableAsync(BatteryNotificationType.TenPercent);

    public Task StartWithdrawFlowAsync() => _batteryNotificationConsentManager.DisableAsync(BatteryNotificationType.TenPercent);
}
