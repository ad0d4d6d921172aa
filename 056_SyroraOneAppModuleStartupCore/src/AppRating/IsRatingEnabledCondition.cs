/*
 * Passes exactly when the loaded parameters enable app rating and logs that flag; it holds no
 * other state and completes synchronously.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed class IsRatingEnabledCondition : IAppRatingCondition
{
    private readonly IAppLogger<IsRatingEnabledCondition> _logger;

    public IsRatingEnabledCondition(IAppLogger<IsRatingEnabledCondition> logger)
    {
        _logger = logger;
    }

    public Task<bool> IsMet(AppRatingParameters parameters)
    {
        _logger.LogConditionStatus(parameters.IsEnabled);
        return Task.FromResult(parameters.IsEnabled);
    }
}
