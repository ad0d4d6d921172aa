/*
 * Exposes the goal-achieved notification consent as a settings toggle, with a localized title and
 * description. Its read, grant and withdraw calls all go to consent storage for
 * HfGoalAchievedNotificationConsent. Unlike the connection reminder, building an instance stores a
 * rejection when no status was ever stored, so this notification stays off until the user turns it
 * on.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Consents
{
    public class HfGoalAchievedToggleConsent : IToggleConsent
    {
        private readonly IConsentDefinitionProvider _consentDefinition;
        private readonly ILocalizer _localizer;
        private readonly IConsentStorage _consentStorage;

        public HfGoalAchievedToggleConsent(ILocalizer localizer, 
            IConsentStorage consentStorage, 
            IConsentDefinitionProvider consentDefinitionProvider)
        {
            _localizer = localizer;
            _consentStorage = consentStorage;
            _consentDefinition = consentDefinitionProvider;

            // Runs in the background and is not awaited, so the default rejection may not be
            // stored yet when the constructor returns.
            InitializeToggleRejected(_consentDefinition.HfGoalAchievedNotificationConsent);
        }

        public string Title => _localizer.GetString("AboutTheApp_NotificationManagement_GoalAchieved");

        public string? Description => _localizer.GetString("AboutTheApp_NotificationManagement_GoalAchieved_Description");

        public Guid OrderingKey => ToggleConsentsOrderingIds.HfGoalAchievedConsentOrderId;

        public ToggleViabilities Viabilities => ToggleViabilities.HfOnboardingOrJustListed;


        public Task<bool> IsFeatureSupported() => Task.FromResult(true);

        public async Task<bool?> IsGrantedAsync()
        {
            var isGrantedStatus = await _consentStorage.IsGrantedAsync(_consentDefinition.HfGoalAchievedNotificationConsent);
            // Reads the same definition that the grant and withdraw flows below change, so a
            // toggle flip is visible on the next read.
            return isGrantedStatus.ToNullableBool();
        }

        public async Task StartGrantFlowAsync()
        {
            await _consentStorage.GrantAsync(_consentDefinition.HfGoalAchievedNotificationConsent);
        }

        /// <summary>
        /// Withdraw calls WithdrawAsync, not RejectAsync, which is the call the default step uses
        /// for a status that was never stored.
        /// </summary>
        public async Task StartWithdrawFlowAsync()
        {
            await _consentStorage.WithdrawAsync(_consentDefinition.HfGoalAchievedNotificationConsent);
        }

        private void InitializeToggleRejected(ILocalSettingConsentDefinition consentDefinitionProvider)
        {
            // Only a status never stored (NotShowed) is replaced with a rejection, so a grant the
            // user already gave is never undone. Every new instance repeats this check.
            Observable.FromAsync(() => _consentStorage.IsGrantedAsync(consentDefinitionProvider))
                .Where(status => status == ConsentStatus.NotShowed)
                .DoAsync(_ => _consentStorage.RejectAsync(consentDefinitionProvider))
                .Subscribe();
        }
    }
}
