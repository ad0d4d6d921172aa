/*
 * Contract for logging that an app rating prompt was requested.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.AppRating;

public interface IAppRatingEventLogger
{
    void LogAppRatingPromptRequestedEvent();
}
