/*
 * Triggers the app rating prompt without returning its outcome.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public interface IAppRatingRequester
{
    void RequestAppRating();
}
