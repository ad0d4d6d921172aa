/*
 * A WorkManager worker that runs all registered background tasks each time the periodic job fires.
 * Its services come from the running MAUI application's service provider when the worker is
 * constructed. If there is no application, handler or MAUI context, every service is null and the
 * work reports success without running anything. StartWork gives this object to
 * CallbackToFutureAdapter, which calls AttachCompleter. That method starts the tasks on the thread
 * pool and returns at once, and the completer later reports success or failure to WorkManager.
 */
using AndroidX.Concurrent.Futures;
using AndroidX.Work;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Background;
using Google.Common.Util.Concurrent;
using Java.Lang;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Background;

public sealed class AndroidBackgroundWorker(Context context, WorkerParameters workerParameters) : ListenableWorker(context, workerParameters), CallbackToFutureAdapter.IResolver
{
    private readonly IContextValueSetter? _contextSetter = RegisteredServices?.GetService<IContextValueSetter>();
    private readonly IAppLogger<AndroidBackgroundWorker>? _logger = RegisteredServices?.GetService<IAppLogger<AndroidBackgroundWorker>>();
    private readonly IBackgroundTasksExecutor? _backgroundTasksExecutor = RegisteredServices?.GetService<IBackgroundTasksExecutor>();

    private static IServiceProvider? RegisteredServices => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services;

    public override IListenableFuture StartWork()
    {
        return CallbackToFutureAdapter.GetFuture(this);
    }

    public Java.Lang.Object AttachCompleter(CallbackToFutureAdapter.Completer p0)
    {
        this._logger?.Debug($"Background work with ID {this.Id} has started");

        Task.Run(async () =>
        {
            // With no current activity, the worker's application context is stored so that
            // ContextValue returns it ahead of Platform.AppContext.
            if (Platform.CurrentActivity == null)
            {
                this._contextSetter?.SetContext(base.ApplicationContext!);
            }

            try
            {
                if (this._backgroundTasksExecutor is not null)
                {
                    await this._backgroundTasksExecutor.RunAllBackgroundTasks();
                }
            }
            catch (System.Exception ex)
            {
                this._logger?.Debug($"Background work with ID {this.Id} has failed: {ex}");
                p0.Set(ListenableWorker.Result.InvokeFailure());
                return;
            }

            p0.Set(ListenableWorker.Result.InvokeSuccess());

            this._logger?.Debug($"Background work with ID {this.Id} has finished");
        });

        // This return value is not the work result; the result reaches WorkManager only through
        // p0.
        return string.Empty;
    }
}
