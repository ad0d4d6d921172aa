/*
 * Passes the rating check only while no uninterruptible process is running, as reported by the
 * process controller at call time. The parameters are ignored, and the logged result is returned
 * as an already completed task.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed class UninterruptibleProcessCondition : IAppRatingCondition
{
    private readonly IUninterruptibleProcessController _uninterruptibleProcessController;
    private readonly IAppLogger<UninterruptibleProcessCondition> _logger;

    public UninterruptibleProcessCondition(
        IUninterruptibleProcessController uninterruptibleProcessController,
        IAppLogger<UninterruptibleProcessCondition> logger)
    {
        _uninterruptibleProcessController = uninterruptibleProcessController;
        _logger = logger;
    }

    public Task<bool> IsMet(AppRatingParameters parameters)
    {
        var result = !_uninterruptibleProcessController.AnyProcessRunning;
        _logger.LogConditionStatus(result);
        return Task.FromResult(result);
    }
}
