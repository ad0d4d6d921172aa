/*
 * Shows the store review prompt and records, once per installation, that a rating prompt was
 * requested. A stored flag decides whether the analytics event is sent. The review request is then
 * scheduled on the main-thread scheduler, where it runs asynchronously and its status is logged.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.AppRating;
using Syrora.OneApp.Module.Startup.Core.AppRating.AppUsage;
using Plugin.StoreReview.Abstractions;
using ReactiveUI;
using System.Reactive.Concurrency;

namespace Syrora.OneApp.Module.Startup.Core.AppRating;

public sealed class AppRatingRequester : IAppRatingRequester
{
    private readonly IStoreReview _storeReview;
    private readonly IAppLogger<AppRatingRequester> _logger;
    private readonly IAppRatingEventLogger _appRatingEventLogger;
    private readonly IAppRatingFirstRequestPreferences _appFirstLaunchRepository;

    public AppRatingRequester(
        IStoreReview storeReview,
        IAppLogger<AppRatingRequester> logger,
        IAppRatingEventLogger appRatingEventLogger,
        IAppRatingFirstRequestPreferences appFirstLaunchRepository)
    {
        _storeReview = storeReview;
        _logger = logger;
        _appRatingEventLogger = appRatingEventLogger;
        _appFirstLaunchRepository = appFirstLaunchRepository;
    }

    public void RequestAppRating()
    {
        SendLogpointOncePerInstallation();

        // The review call is queued on the main thread rather than awaited, so RequestAppRating
        // returns before the prompt appears and its outcome is only logged.
        Scheduler.Schedule(RxApp.MainThreadScheduler, () => RateApp());
    }

    private async Task RateApp()
    {
        var status = await _storeReview.RequestReview(false);
        _logger.Information("App rating requested. Status: {status}", status);
    }

    private void SendLogpointOncePerInstallation()
    {
        // Reading and then setting the flag means the event fires on the first call only; later
        // calls skip it.
        if (!_appFirstLaunchRepository.WasAppRatingRequestedBefore())
        {
            _appRatingEventLogger.LogAppRatingPromptRequestedEvent();

            _appFirstLaunchRepository.SetAppRatingFirstRequest();
        }
    }
}
