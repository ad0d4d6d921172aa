using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Cache;

/// <summary>
/// Cached consent value with its age. Ages are measured against GetCurrentUtc, so the given times
/// must be UTC.
/// </summary>
internal sealed class ConsentCachedPermanentData : IConsentCachedData
{
    /// <summary>
    /// Last store (write or read) from the endpoint to some local storage.
    /// </summary>
    private DateTime knowValueAt;
    private DateTime? lastRefreshAt;
    private IDateTimeProvider dateTimeProvider;

    /// <param name="consentStatus">The consent status currenly stored.</param>
    /// <param name="knowValueAt">When value was updated at local storage.</param>
    /// <param name="lastRefreshAt">Last refresh process attempt from the endpoit.</param>
    public ConsentCachedPermanentData(
        ConsentStatus consentStatus,
        DateTime knowValueAt,
        DateTime? lastRefreshAt,
        IDateTimeProvider dateTimeProvider)
    {
        this.knowValueAt = knowValueAt;
        this.lastRefreshAt = lastRefreshAt;
        this.dateTimeProvider = dateTimeProvider;

        LastKnownValue = consentStatus;
    }

    public ConsentStatus LastKnownValue { get; }

    public TimeSpan TimeFromKnownValue
    {
        // For example, a value known at 10:00 and read at 10:30 UTC gives 30 minutes.
        get => dateTimeProvider.GetCurrentUtc() - knowValueAt;
    }

    public TimeSpan TimeFromLastRefreshAttempt
    {
        // If no refresh has been attempted, the age is counted from when the value became known,
        // so this is never undefined.
        get => dateTimeProvider.GetCurrentUtc() - (lastRefreshAt ?? knowValueAt);
    }
}
