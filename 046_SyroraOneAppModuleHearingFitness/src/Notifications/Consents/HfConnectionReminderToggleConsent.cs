/*
 * Exposes the connection-reminder notification consent as a settings toggle. The title and
 * description come from the localizer, and the read, grant and withdraw calls all go to consent
 * storage for the single definition HfConnectionReminderNotificationConsent. Building an instance
 * also starts a background check that stores Granted when no status was ever stored, so this
 * reminder is on by default.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Consents
{
    public class HfConnectionReminderToggleConsent : IToggleConsent
    {
        private readonly IConsentDefinitionProvider _consentDefinition;
        private readonly ILocalizer _localizer;
        private readonly IConsentStorage _consentStorage;

        public HfConnectionReminderToggleConsent(ILocalizer localizer,
            IConsentStorage consentStorage,
            IConsentDefinitionProvider consentDefinitionProvider)
        {
            _localizer = localizer;
            _consentStorage = consentStorage;
            _consentDefinition = consentDefinitionProvider;

            // Started from the constructor and not awaited, so the constructor may return before
            // the default is written, and an IsGrantedAsync call made right away may still see the
            // unstored status.
            InitializeToggleGranted(_consentDefinition.HfConnectionReminderNotificationConsent);
        }

        public string Title => _localizer.GetString("AboutTheApp_NotificationManagement_ConnectionReminder");

        public string? Description => _localizer.GetString("AboutTheApp_NotificationManagement_ConnectionReminder_Description");

        public Guid OrderingKey => ToggleConsentsOrderingIds.HfConnectionReminderConsentOrderId;

        public ToggleViabilities Viabilities => ToggleViabilities.HfOnboardingOrJustListed;


        public Task<bool> IsFeatureSupported() => Task.FromResult(true);

        public async Task<bool?> IsGrantedAsync()
        {
            var isGrantedStatus = await _consentStorage.IsGrantedAsync(_consentDefinition.HfConnectionReminderNotificationConsent);
            // Reads the same definition that the grant and withdraw flows below change, converted
            // by ToNullableBool into the toggle's three-state result.
            return isGrantedStatus.ToNullableBool();
        }

        public async Task StartGrantFlowAsync()
        {
            // Grant and withdraw write straight to consent storage, and the returned task ends
            // when the storage call finishes.
            await _consentStorage.GrantAsync(_consentDefinition.HfConnectionReminderNotificationConsent);
        }

        public async Task StartWithdrawFlowAsync()
        {
            await _consentStorage.WithdrawAsync(_consentDefinition.HfConnectionReminderNotificationConsent);
        }

        private void InitializeToggleGranted(ILocalSettingConsentDefinition consentDefinitionProvider)
        {
             // Only a status never stored (NotShowed) is replaced with Granted, so a choice the user
             // already made is never overwritten. Every new instance repeats this check.
             Observable.FromAsync(() => _consentStorage.IsGrantedAsync(consentDefinitionProvider))
                .Where(status => status == ConsentStatus.NotShowed)
                .DoAsync(_ => _consentStorage.GrantAsync(consentDefinitionProvider))
                .Subscribe();
        }
    }
}
