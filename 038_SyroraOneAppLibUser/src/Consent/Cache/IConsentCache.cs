/*
 * Keeps the last known ConsentStatus for each consent definition along with two timers: time since
 * that value and time since the last refresh attempt.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Cache;

internal interface IConsentCache
{
    void Clear();

    Task<IConsentCachedData?> TryGet(IConsentDefinition consentDefinition);

    Task<IConsentCachedData?> Set(IConsentDefinition consentDefinition, ConsentStatus consentStatus);

    /// <summary>
    /// Restarts only the refresh-attempt timer, without storing a new status.
    /// </summary>
    Task<IConsentCachedData?> RestartTimeFromLastRefreshAttempt(IConsentDefinition consentDefinition);
}

internal interface IConsentCachedData
{
    ConsentStatus LastKnownValue { get; }

    TimeSpan TimeFromKnownValue { get; }

    TimeSpan TimeFromLastRefreshAttempt { get; }
}
