/*
 * Reads and sets the persisted flag marking that rating was requested.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;

public interface IAppRatingFirstRequestPreferences
{
    public bool WasAppRatingRequestedBefore();
    public void SetAppRatingFirstRequest();
}
