/*
 * Turns per-source badge counts into one stream of per-tab badge texts and clears badges when the
 * user switches tabs. Sources are grouped by tab, each group's counts are summed into text, and
 * the groups are merged. The selected tab, set by DismissNotifications, is read by the filter in
 * Subscribe, so badges for the tab on screen are held back unless they are being cleared.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.Contracts.Startup.Tabs.BadgeNotification;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.Startup.Core.Notifications;

public sealed class BadgeNotificationTracker : IBadgeNotificationTracker, IObservable<BadgeNotification>
{
    private readonly IReadOnlyCollection<IBadgeNotificationSource> _allNotifications;
    private readonly IAppLogger<BadgeNotificationTracker> _logger;
    private TabModule _currentModule;

    public BadgeNotificationTracker(
        IReadOnlyCollection<IBadgeNotificationSource> allNotifications, IAppLogger<BadgeNotificationTracker> logger)
    {
        _allNotifications = allNotifications;
        _logger = logger;
    }

    public IDisposable Subscribe(IObserver<BadgeNotification> observer)
    {
        // Each subscriber gets its own pipeline; non-empty text for the current module is dropped,
        // while empty text always passes so a badge can still be cleared.
        return _allNotifications
            .GroupBy(t => t.Module)
            .Select(GetBadgeNotification)
            .Merge()
            .Where(notification => notification.Module != _currentModule || notification.NotificationText.Equals(string.Empty))
            .Do(notification => _logger.Debug(
                $"Badge notification {notification.Module} changed value to: {notification.NotificationText}"))
            .DistinctUntilChanged()
            .Subscribe(observer);
    }

    public void DismissNotifications(TabModule newModule)
    {
        _logger.Debug($"Module changed from {_currentModule} to {newModule}");
        // The tab being left and the tab being entered both have their sources dismissed before
        // the new module is recorded.
        DismissAllNotifications(_currentModule);
        DismissAllNotifications(newModule);
        _currentModule = newModule;
    }

    private void DismissAllNotifications(TabModule module)
    {
        _allNotifications
            .Where(n => n.Module == module)
            .ForEach((ns) => { ns.DismissNotification(); });
    }

    private static IObservable<BadgeNotification> GetBadgeNotification(
        IGrouping<TabModule, IBadgeNotificationSource> grouping)
    {
        return grouping
            .Select((g) => g.StartWith(0))
            .CombineLatest((v) => v.Sum())
            .Select((sum) => new BadgeNotification(grouping.Key, NotificationText(sum)));
    }

    internal static string NotificationText(int notificationSum)
    {
        // A zero or negative sum becomes empty text, which hides the badge; a sum of 4 becomes
        // "4".
        return notificationSum <= 0 ? string.Empty : notificationSum.ToString();
    }
}
