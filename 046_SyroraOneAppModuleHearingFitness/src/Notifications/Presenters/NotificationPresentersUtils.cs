/*
 * Extension helpers the presenters share for their gating checks. Consent counts as granted only
 * for the Granted status, and a user qualifies only as a new or active Hearing Fitness user.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.HearingFitness.Core.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters
{
    internal static class NotificationPresentersUtils
    {
        internal static async Task<bool> IsConsentGrantedAsync(this IConsentStorage consentStorage, ILocalSettingConsentDefinition consentDefinition)
        {
            var hfConsentStatus = await consentStorage.IsGrantedAsync(consentDefinition);
            // Every other status, including one that was never stored, reads as not granted.
            return hfConsentStatus == ConsentStatus.Granted;
        }

        internal static bool IsNewOrActiveUser(this IHearingFitnessUserActivityTracker activityTracker)
        {
            var userType = activityTracker.UserType;
            return userType == HearingFitnessUserType.NewHfUser || userType == HearingFitnessUserType.ActiveHfUser;
        }
    }
}
