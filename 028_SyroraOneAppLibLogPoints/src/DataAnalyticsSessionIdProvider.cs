/*
 * Supplies a fresh random session ID for this instance together with the ID from the previous
 * session, computing both once and sharing them through a lazily awaited pair. The previous ID
 * comes from preferences, or, on the first launch of a new app version, from a repository record
 * first. The new ID then replaces the previous one in preferences.
 */
using System.Security.Cryptography;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.LogPoints;

internal sealed class DataAnalyticsSessionIdProvider : IDataAnalyticsSessionIdProvider
{
    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IRepository<SessionIdStoreable> _repository;
    private readonly IVersionTrackingWrapper _versionTrackingWrapper;
    private readonly AsyncLazy<(string sessionId, string previousSessionId)> _sessionIdsLazy;

    private Guid DataAnalyticsId { get; } = new("969ab951-8559-4429-ac89-f1774ef36187");
    private string DataAnalyticsKey = "0ba65797-84aa-45ac-9c45-0264e0cd6543";

    public DataAnalyticsSessionIdProvider(IPreferencesWrapper preferencesWrapper, IRepository<SessionIdStoreable> repository,
        IVersionTrackingWrapper versionTrackingWrapper)
    {
        _preferencesWrapper = preferencesWrapper;
        _repository = repository;
        _versionTrackingWrapper = versionTrackingWrapper;

        _sessionIdsLazy = new AsyncLazy<(string, string)>(Initialize);
        _sessionIdsLazy.Init();
    }

    /// <summary>
    /// Both getters await the same lazy, so they return values from one Initialize run.
    /// </summary>
    public async Task<string> GetSessionId() => (await _sessionIdsLazy).sessionId;
    public async Task<string> GetPreviousSessionId() => (await _sessionIdsLazy).previousSessionId;

    private async Task<(string sessionId, string previousSessionId)> Initialize()
    {
        var sessionId = GenerateSessionId();
        // The previous ID must be read before the new one overwrites the same preferences key, or
        // both would be equal.
        var previousSessionId = await ProvidePreviousSessionId();

        _preferencesWrapper.Set(DataAnalyticsKey, sessionId);

        return (sessionId, previousSessionId);
    }

    private static string GenerateSessionId() => new Guid(RandomNumberGenerator.GetBytes(16)).ToString();

    private async Task<string> ProvidePreviousSessionId()
    {
        if (_versionTrackingWrapper.IsFirstEverLaunchForCurrentVersion)
        {
            var dataAnalyticsData = await _repository.GetAsync(DataAnalyticsId);
            // A missing record falls back to preferences, which yield an empty string when nothing
            // is stored.
            return dataAnalyticsData?.SessionId ?? _preferencesWrapper.Get(DataAnalyticsKey, string.Empty);
        }

        return _preferencesWrapper.Get(DataAnalyticsKey, string.Empty);
    }
}
