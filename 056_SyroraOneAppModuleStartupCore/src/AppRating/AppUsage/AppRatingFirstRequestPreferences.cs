/*
 * Persists a single boolean preference recording whether the rating prompt has ever been
 * requested. The key is the constant's own name, and reads default to false, so a fresh
 * installation reports no earlier request.
 */
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;

public sealed class AppRatingFirstRequestPreferences : IAppRatingFirstRequestPreferences
{
    private readonly IPreferencesWrapper _preferences;
    private const string WasAppRatingRequested = nameof(WasAppRatingRequested);

    public AppRatingFirstRequestPreferences(IPreferencesWrapper preferences)
    {
        _preferences = preferences;
    }

    public void SetAppRatingFirstRequest()
    {
        _preferences.Set(WasAppRatingRequested, true);
    }

    public bool WasAppRatingRequestedBefore()
    {
        return _preferences.Get(WasAppRatingRequested, false);
    }
}
