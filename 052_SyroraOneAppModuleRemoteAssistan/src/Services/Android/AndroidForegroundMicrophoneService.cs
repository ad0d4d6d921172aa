/*
 * Android service that runs in the foreground with the microphone type and shows the notification
 * from the notification factory. Android creates the instance itself, so the collaborators come
 * from the Splat locator. OnCreate builds the notification, and each OnStartCommand calls
 * ShowNotification. If Android refuses the start, ShowNotification retries when the app next
 * enters the foreground.
 */
using System;
using System.Runtime.Versioning;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Services;
using Splat;
using Application = Android.App.Application;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

[Service(ForegroundServiceType = ForegroundService.TypeMicrophone)]
public class AndroidForegroundMicrophoneService : Service
{
    private readonly int _notificationId;

    private readonly IAndroidForegroundMicrophoneNotificationService _foregroundNotificationFactory = Locator.Current.GetService<IAndroidForegroundMicrophoneNotificationService>();
    private readonly IAppLogger<AndroidForegroundMicrophoneService> _logger = Locator.Current.GetService<IAppLogger<AndroidForegroundMicrophoneService>>();
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource = Locator.Current.GetService<IAppLifetimeEventsSource>();

    private IDisposable _onApplicationInForegroundSubscription;

    private Notification _notification;

    public AndroidForegroundMicrophoneService()
    {
        _notificationId = _foregroundNotificationFactory.Id;
    }

    public override void OnCreate()
    {
        base.OnCreate();

        _notification = _foregroundNotificationFactory.CreateNotification();
        _logger?.Debug("Foreground Microphone service created", nameof(OnCreate));
    }

    public override IBinder OnBind(global::Android.Content.Intent intent)
    {
        // Returning null makes this a start-only service that clients cannot bind to.
        return null;
    }

    [SupportedOSPlatform("android34.0")]
    private void StartForegroundService(ForegroundService foregroundServiceType)
    {
        // Does nothing when OnCreate produced no notification.
        if(_notification != null)
            StartForeground(_notificationId, _notification, foregroundServiceType);
    }

    public override StartCommandResult OnStartCommand(global::Android.Content.Intent intent, StartCommandFlags flags, int startId)
    {
        ShowNotification();

        // NotSticky: after the system kills the process, the service is not restarted until
        // another start request arrives.
        return StartCommandResult.NotSticky;
    }

    private void ShowNotification()
    {
        try
        {
            // Drops the retry subscription from an earlier refused start, so at most one such
            // subscription is live at a time.
            _onApplicationInForegroundSubscription?.Dispose();

            // From API 34 the microphone type is passed to StartForeground; older versions use the
            // overload without a type.
            if (OperatingSystem.IsAndroidVersionAtLeast(34))
                StartForegroundForSdk34();
            else
            {
                StartForeground(_notificationId, _notification);
                _logger?.Debug("Foreground Microphone Service started", nameof(ShowNotification));
            }
        }
        catch (ForegroundServiceStartNotAllowedException e)
        {
            _logger?.Debug($"Exception on start Foreground Microphone Service caught, message={e.Message}", nameof(ShowNotification));
            _onApplicationInForegroundSubscription = _appLifetimeEventsSource.WhenEnterForeground().Subscribe(_ => ShowNotification());
        }
    }

    public override void OnTaskRemoved(global::Android.Content.Intent rootIntent)
    {
        base.OnTaskRemoved(rootIntent);

        _logger?.Debug("OnTaskRemoved invoked, Microphone Foreground services stopped.", nameof(OnTaskRemoved));
        // Calls OnDestroy directly, which removes the foreground notification and stops the
        // service when the user removes the app's task.
        OnDestroy();
    }

    [SupportedOSPlatform("android34.0")]
    private void StartForegroundForSdk34() => StartForegroundService(ForegroundService.TypeMicrophone);

    public override void OnDestroy()
    {
        StopForeground(StopForegroundFlags.Remove);
        StopSelf();
        base.OnDestroy();
    }
}
