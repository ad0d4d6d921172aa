/*
 * Passes the rating check only while the app is not in the background, reading the lifetime
 * source's current flag at call time. The result is logged and returned as an already completed
 * task, and the parameters are ignored.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Services;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed class ForegroundRatingCondition : IAppRatingCondition
{
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;
    private readonly IAppLogger<ForegroundRatingCondition> _logger;

    public ForegroundRatingCondition(
        IAppLifetimeEventsSource appLifetimeEventsSource,
        IAppLogger<ForegroundRatingCondition> logger)
    {
        _appLifetimeEventsSource = appLifetimeEventsSource;
        _logger = logger;
    }

    public Task<bool> IsMet(AppRatingParameters parameters)
    {
        var result = !_appLifetimeEventsSource.CurrentlyInBackground;
        _logger.LogConditionStatus(result);
        return Task.FromResult(result);
    }
}
