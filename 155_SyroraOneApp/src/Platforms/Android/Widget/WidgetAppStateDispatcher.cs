/*
 * Pushes widget state into the foreground notification. Tracker changes and Refresh requests are
 * merged, deduplicated and debounced, then rebuilt into a notification that replaces the current
 * foreground one. Refresh has an effect only between Start and Stop.
 */
#nullable enable
#pragma warning disable CA1416 // Validate platform compatibility

using System;
using AndroidX.Core.App;
using Syrora.OneApp.Platforms.Android.Foreground;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget;

public sealed class WidgetAppStateDispatcher : IWidgetAppStateDispatcher
{
    private readonly IWidgetStateTracker _widgetStateTracker;
    private readonly IWidgetNotificationRefresher _widgetNotificationRefresher;
    private readonly IAndroidForegroundNotificationRefresh _androidForegroundNotificationRefresh;
    /// <summary>
    /// Read once at construction. When it is null, Start's filter passes nothing and
    /// SendLastAppState returns at once.
    /// </summary>
    private readonly NotificationCompat.Builder? _notificationBuilder;
    private readonly TimeSpan _refreshThrottleTime;
    private readonly Subject<WidgetState> _refreshSubject;

    private IDisposable? _widgetStateTrackerSubscription;

    public WidgetAppStateDispatcher(
        IWidgetStateTracker widgetStateTracker,
        IWidgetNotificationRefresher widgetNotificationRefresher,
        IAndroidForegroundNotificationRefresh androidForegroundNotificationRefresh,
        IAndroidForegroundNotificationBuilderProvider androidForegroundNotificationBuilderProvider)
    {
        _widgetStateTracker = widgetStateTracker;
        _widgetNotificationRefresher = widgetNotificationRefresher;
        _androidForegroundNotificationRefresh = androidForegroundNotificationRefresh;
        _notificationBuilder = androidForegroundNotificationBuilderProvider.Builder;
        
        _refreshThrottleTime = TimeSpan.FromSeconds(1);
        _refreshSubject = new Subject<WidgetState>();
    }

    public void Start()
    {
        var subject = new Subject<WidgetState>();
        // Each distinct state is debounced twice. For example, a single change at 0 ms is sent
        // after about 100 ms and again after about 1 s. During a burst, only the last state is
        // sent, once the input has been quiet for 100 ms and again after 1 s. A Refresh carrying
        // the same state as the previous one is dropped by DistinctUntilChanged.
        _widgetStateTrackerSubscription = _widgetStateTracker
            .Merge(_refreshSubject)
            .Where(_ => _notificationBuilder is not null)
            .DistinctUntilChanged()
            .Do(subject.OnNext)
            .Throttle(_refreshThrottleTime)
            .Merge(subject.Throttle(TimeSpan.FromMilliseconds(100)))
            .Subscribe(SendLastAppState);
    }

    public void Refresh()
    {
        _refreshSubject.OnNext(_widgetStateTracker.CurrentState);
    }

    public void Stop()
    {
        // Ends the whole chain. Refresh then has no effect until Start runs again.
        _widgetStateTrackerSubscription?.Dispose();
    }

    public void SendLastAppState(WidgetState watchState)
    {
        if (_notificationBuilder is null)
        {
            return;
        }
        
        // A null result leaves the current foreground notification unchanged.
        var notification = _widgetNotificationRefresher.Handle(watchState, _notificationBuilder);
        
        if (notification is null)
        {
            return;
        }
        
        _androidForegroundNotificationRefresh.RefreshNotification(notification);
    }
}
