/*
 * Schedules one periodic background job with Android's WorkManager when the app reports it is
 * ready. On the first launch of a new app version, Start cancels all existing WorkManager work. It
 * then enqueues a unique periodic request under a fixed name with the Keep policy, so a request
 * already scheduled under that name is left in place. The request runs AndroidBackgroundWorker
 * every 15 minutes. Dispose does nothing.
 */
using AndroidX.Work;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth;
using Syrora.OneApp.Lib.Storage.Contracts;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Background;

public sealed class AndroidBackgroundTasksScheduler : IAppReadyService
{
    /// <summary>
    /// 15 minutes is the shortest repeat interval WorkManager accepts for periodic work.
    /// </summary>
    private static readonly TimeSpan _minimumPeriodicWorkInterval = TimeSpan.FromMinutes(15);
    private readonly INativeServiceProvider _nativeServiceProvider;
    private readonly IVersionTrackingWrapper _versionTrackingWrapper;
    private readonly IAppLogger<AndroidBackgroundTasksScheduler> _logger;
    private const string UniqueWorkName = "com.syrora.oneapp.bgtask";

    public AndroidBackgroundTasksScheduler(INativeServiceProvider nativeServiceProvider,
        IVersionTrackingWrapper versionTrackingWrapper, IAppLogger<AndroidBackgroundTasksScheduler> logger)
    {
        this._nativeServiceProvider = nativeServiceProvider;
        this._versionTrackingWrapper = versionTrackingWrapper;
        this._logger = logger;
    }

    public void Start()
    {
        var workManager = this._nativeServiceProvider.WorkManager;

        // Keep preserves any request already scheduled under the same name, so without this cancel
        // a request enqueued before the update would stay in place.
        if (this._versionTrackingWrapper.IsFirstEverLaunchForCurrentVersion)
        {
            // The null-conditional calls skip both cancelling and enqueueing if the provider
            // yields no WorkManager.
            workManager?.CancelAllWork();
            this._logger.Debug("Android's all background work was cancelled");
        }

        var workRequest = CreatePeriodicWorkRequest();

        if (ExistingPeriodicWorkPolicy.Keep is not null)
        {
            workManager?.EnqueueUniquePeriodicWork(UniqueWorkName, ExistingPeriodicWorkPolicy.Keep, workRequest);
        }
    }

    private static PeriodicWorkRequest CreatePeriodicWorkRequest()
    {
        var workRequestbuilder = new PeriodicWorkRequest.Builder(typeof(AndroidBackgroundWorker), _minimumPeriodicWorkInterval);

        return workRequestbuilder.Build();
    }

    public void Dispose()
    {
    }
}
