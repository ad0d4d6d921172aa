/*
 * Starts AndroidForegroundService only after Bluetooth permission is reported granted. SafeStart
 * waits for the first true value from PermissionChange and then, on a task-pool thread,
 * StartService calls StartForegroundService through the application context. If that call throws,
 * a subscription calls SafeStart again on each return to the foreground until an attempt disposes
 * it. It is registered as a singleton, so both subscriptions outlive each call.
 */
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.UI.Core.Services;
using Microsoft.Maui.ApplicationModel;
using ReactiveUI;

namespace Syrora.OneApp.Platforms.Android.Foreground;

public sealed class AndroidForegroundServiceLauncher : IAndroidForegroundServiceLauncher
{
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;
    private readonly IBluetoothPermissionSource _bluetoothPermissionSource;
    private readonly IAppLogger<AndroidForegroundServiceLauncher> _logger;

    private IDisposable? _restartForegroundOnForegroundSubscription;
    private IDisposable? _whenPermissionIsGivenThenStartSubscription;

    public AndroidForegroundServiceLauncher(
        IAppLifetimeEventsSource appLifetimeEventsSource,
        IBluetoothPermissionSource bluetoothPermissionSource,
        IAppLogger<AndroidForegroundServiceLauncher> logger)
    {
        _appLifetimeEventsSource = appLifetimeEventsSource;
        _bluetoothPermissionSource = bluetoothPermissionSource;
        _logger = logger;
    }

    /// <summary>
    /// Disposes any earlier wait, so repeated calls leave only one pending. Errors in the
    /// permission stream are logged, not rethrown.
    /// </summary>
    public void SafeStart()
    {
        _whenPermissionIsGivenThenStartSubscription?.Dispose();
        _whenPermissionIsGivenThenStartSubscription = _bluetoothPermissionSource.PermissionChange
            .FirstAsync(isGranted => isGranted)
            .ObserveOn(RxApp.TaskpoolScheduler)
            .Subscribe(_ => StartService(), ex =>
            {
                _logger.Error(ex, "Foreground Service encountered an error when attempting to start",
                    nameof(SafeStart));
            });
    }

    /// <summary>
    /// The retry subscription is disposed before each attempt, so success ends retrying, and a new
    /// failure sets up a fresh retry.
    /// </summary>
    private void StartService()
    {
        try
        {
            _logger.Debug(
                "Launching Foreground Service",
                nameof(StartService));
            var intent = new Intent(Platform.AppContext, typeof(AndroidForegroundService));
            _restartForegroundOnForegroundSubscription?.Dispose();
            Platform.AppContext.StartForegroundService(intent);
            _logger.Debug(
                "Foreground Service started by context",
                nameof(StartService));
        }
        catch (Exception ex)
        {
            _logger.Warning(ex,
                "Exception on start Foreground Service caught, message={exception_Message}",
                nameof(StartService));
            _restartForegroundOnForegroundSubscription =
                _appLifetimeEventsSource.WhenEnterForeground()
                    .Subscribe(_ => SafeStart());
        }
    }

}
