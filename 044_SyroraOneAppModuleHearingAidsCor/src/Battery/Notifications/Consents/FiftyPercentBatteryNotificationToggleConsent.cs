/*
 * Exposes the fifty-percent battery notification consent as a toggle in the battery group. Its
 * state, grant and withdraw all go to the consent manager under FiftyPercent, the same key
 * BatteryNotificationTrigger checks before showing a fifty-percent notification. The title comes
 * from the localizer, the description is empty and the feature always reports as supported.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;

public class FiftyPercentBatteryNotificationToggleConsent : IToggleConsent
{
    private readonly ILocalizer _localizer;
    private readonly IBatteryNotificationConsentManager _batteryNotificationConsentManager;

    public FiftyPercentBatteryNotificationToggleConsent(
        ILocalizer localizer,
        IBatteryNotificationConsentManager batteryNotificationConsentManager)
    {
        _localizer = localizer;
        _batteryNotificationConsentManager = batteryNotificationConsentManager;
    }

    public string Title => _localizer.GetString("ToggleConsent_FiftyPercentBatteryNotificationConsentTitle");

    public string Description => string.Empty;

    public Guid OrderingKey => ToggleConsentsOrderingIds.FiftyPercentBatteryNotificationConsentOrderId;

    public ToggleViabilities Viabilities => ToggleViabilities.Battery;

    public Task<bool> IsFeatureSupported() => Task.FromResult(true);

    /// <summary>
    /// A null state is passed through unchanged; the trigger treats null as not granted.
    /// </summary>
    public Task<bool?> IsGrantedAsync() => _batteryNotificationConsentManager.IsEnabledAsync(BatteryNotificationType.FiftyPercent);

    public Task StartGrantFlowAsync() => _batteryNotificationConsentManager.EnableAsync(BatteryNotificationType.FiftyPercent);

    public Task StartWithdrawFlowAsync() => _batteryNotificationConsentManager.DisableAsync(BatteryNotificationType.FiftyPercent);
}
