/*
 * Copies consent statuses from legacy key-value storage into the consent repository. The
 * constructor takes a fixed list of twelve definitions from the provider; MarketingConsent and
 * RedirectToTroubleshootingConsent are not among them. Execute reads each definition's legacy
 * value under a key built from its ID and stores that value as a ConsentStatusStoreable. Missing
 * or blank values are skipped, and the run returns false if any store fails.
 */
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.User.Consent.Storage
{
    public sealed class ConsentDefinitionMigrationWorker : IMigrationWorker
    {
        private ILegacyDataManager _legacyDataManager;
        private IRepository<ConsentStatusStoreable> _repository;
        private readonly IConsentDefinition[] _consentsList;

        public ConsentDefinitionMigrationWorker(ILegacyDataManager dataManager,
            IRepository<ConsentStatusStoreable> repository,
            IConsentDefinitionProvider consentDefinitionProvider)
        {
            _legacyDataManager = dataManager;
            _repository = repository;

            // Reading these properties builds the provider's lazy definitions now, so
            // configuration is read when this worker is constructed.
            _consentsList = new IConsentDefinition[]
            {
                consentDefinitionProvider.AnonymousDataConsent,
                consentDefinitionProvider.NewsNotificationsConsent,
                consentDefinitionProvider.WfuConsent,
                consentDefinitionProvider.RemoteFittingConsent,
                consentDefinitionProvider.FiftyPercentBatteryNotificationConsent,
                consentDefinitionProvider.ThirtyPercentBatteryNotificationConsent,
                consentDefinitionProvider.TwentyPercentBatteryNotificationConsent,
                consentDefinitionProvider.TenPercentBatteryNotificationConsent,
                consentDefinitionProvider.LowBatteryNotificationConsent,
                consentDefinitionProvider.HfConnectionReminderNotificationConsent,
                consentDefinitionProvider.HfGoalAchievedNotificationConsent,
                consentDefinitionProvider.HfProgressSummaryNotificationConsent
            };
        }

        public async Task<bool> Execute()
        {
            var result = true;
            // Definitions are handled one after another. A failed store does not stop the loop; it
            // only makes the result false. An exception from either call ends Execute.
            foreach (var consentId in _consentsList.Select(consentDefinition => consentDefinition.ConsentId))
            {
                var consentValue = await _legacyDataManager.ReadFromLegacyStorage(GetLegacyKey(consentId));
                if (string.IsNullOrWhiteSpace(consentValue)) continue;
                var dbStatusStoreResult = await _repository.PutAsync(
                    new ConsentStatusStoreable(consentId, consentValue)
                );
                // PutAsync returning null is treated as a failed write.
                if (dbStatusStoreResult == null) result = false;
            }

            return result;
        }

        private static string GetLegacyKey(System.Guid consentGuid)
        {
            // The D format writes the ID with hyphens, so an ID of
            // 0f8fad5b-d9cb-469f-a165-70867728950e gives the key
            // "C_0f8fad5b-d9cb-469f-a165-70867728950e".
            return $"C_{consentGuid:D}";
        }
    }
}
