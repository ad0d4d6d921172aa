/*
 * Immutable pair of a tab module and the badge text to show on that tab, as emitted by the badge
 * tracker.
 */
using Syrora.OneApp.Module.Contracts.Startup.Tabs;

namespace Syrora.OneApp.Module.Startup.Core.Notifications;

public sealed class BadgeNotification
{
    public BadgeNotification(TabModule module, string notificationText)
    {
        Module = module;
        NotificationText = notificationText;
    }

    public TabModule Module { get; }
    public string NotificationText { get; }
}
