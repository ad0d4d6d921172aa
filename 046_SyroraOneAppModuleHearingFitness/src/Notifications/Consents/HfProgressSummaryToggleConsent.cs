/*
 * Exposes the Hearing Fitness progress summary push notification consent as a toggle. Its title
 * and description come from the localizer, and its granted state is read from and written to the
 * consent storage under one consent definition. On construction it starts a background check that
 * grants the consent by default. The grant and withdraw calls write straight to storage.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Consents;

public class HfProgressSummaryToggleConsent : IToggleConsent
{
    private readonly IConsentDefinitionProvider _consentDefinition;
    private readonly ILocalizer _localizer;
    private readonly IConsentStorage _consentStorage;

    public HfProgressSummaryToggleConsent(
        ILocalizer localizer,
        IConsentStorage consentStorage,
        IConsentDefinitionProvider consentDefinitionProvider)
    {
        _localizer = localizer;
        _consentStorage = consentStorage;
        _consentDefinition = consentDefinitionProvider;
        // The constructor returns without waiting for this check or the grant, so an
        // IsGrantedAsync call made right after construction may still see the earlier status.
        InitializeToggleGranted(_consentDefinition.HfProgressSummaryNotificationConsent);
    }

    public string Title => _localizer.GetString("AboutTheApp_NotificationManagement_ProgressSummary");
    
    public string Description => _localizer.GetString("AboutTheApp_NotificationManagement_ProgressSummary_Description");
    
    public Guid OrderingKey => ToggleConsentsOrderingIds.HfProgressSummaryConsentOrderId;
    
    public ToggleViabilities Viabilities => ToggleViabilities.Push;

    
    /// <summary>
    /// Returns true in every case, without checking the device or its settings.
    /// </summary>
    public Task<bool> IsFeatureSupported() => Task.FromResult(true);

    public async Task<bool?> IsGrantedAsync()
    {
        var isGranted = await _consentStorage.IsGrantedAsync(_consentDefinition.HfProgressSummaryNotificationConsent);
        // The stored ConsentStatus is mapped by ToNullableBool into the three-state bool? result
        // that callers receive.
        return isGranted.ToNullableBool();
    }

    public async Task StartGrantFlowAsync()
    {
        // No prompt is shown here; the grant is written to storage directly.
        await _consentStorage.GrantAsync(_consentDefinition.HfProgressSummaryNotificationConsent);
    }

    public Task StartWithdrawFlowAsync()
    {
        // The storage task is returned unawaited, so any failure surfaces only when the caller
        // awaits it.
        return _consentStorage.WithdrawAsync(_consentDefinition.HfProgressSummaryNotificationConsent);
    }
    
    private void InitializeToggleGranted(ILocalSettingConsentDefinition consentDefinitionProvider)
    {
        // Grants only when no status is stored yet (NotShowed); any other status is left as it is.
        // The subscription is not kept, so it cannot be cancelled.
        Observable
            .FromAsync(() => _consentStorage.IsGrantedAsync(consentDefinitionProvider))
            .Where(status => status == ConsentStatus.NotShowed)
            .DoAsync(_ => _consentStorage.GrantAsync(consentDefinitionProvider))
            .Subscribe();
    }
}
