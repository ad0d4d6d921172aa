/*
 * Exposes the 20% battery notification as a toggle consent. Reading its granted state, granting
 * and withdrawing all forward to the battery notification consent manager with the TwentyPercent
 * type. The title is localized, the description is empty and support is always reported as true.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications.Consents;

public class TwentyPercentBatteryNotificationToggleConsent : IToggleConsent
{
    private readonly ILocalizer _localizer;
    private readonly IBatteryNotificationConsentManager _batteryNotificationConsentManager;

    public TwentyPercentBatteryNotificationToggleConsent(ILocalizer localizer,
                                                         IBatteryNotificationConsentManager batteryNotificationConsentManager)
    {
        _localizer = localizer;
        _batteryNotificationConsentManager = batteryNotificationConsentManager;
    }

    public string Title => _localizer.GetString("ToggleConsent_TwentyPercentBatteryNotificationConsentTitle");

    public string Description => string.Empty;

    public Guid OrderingKey => ToggleConsentsOrderingIds.TwentyPercentBatteryNotificationConsentOrderId;

    /// <summary>
    /// Settings alone is what lets the battery notifications logger's filter include this consent;
    /// the Battery flag is not set.
    /// </summary>
    public ToggleViabilities Viabilities => ToggleViabilities.Settings;

    /// <summary>
    /// Completes at once with true, without checking any device or session.
    /// </summary>
    public Task<bool> IsFeatureSupported() => Task.FromResult(true);

    public Task<bool?> IsGrantedAsync()
        => _batteryNotificationConsentManager.IsEnabledAsync(BatteryNotificationType.TwentyPercent);

    public Task StartGrantFlowAsync()
        => _batteryNotificationConsentManager.EnableAsync(BatteryNotificationType.TwentyPercent);

    public Task StartWithdrawFlowAsync()
        => _batteryNotificationConsentManager.DisableAsync(BatteryNotificationType.TwentyPercent);
}
