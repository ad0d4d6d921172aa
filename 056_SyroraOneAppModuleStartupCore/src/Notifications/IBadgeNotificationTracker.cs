/*
 * Observable badge notifications that can be dismissed using a given tab module.
 */
using System;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;

namespace Syrora.OneApp.Module.Startup.Core.Notifications;

public interface IBadgeNotificationTracker : IObservable<BadgeNotification>
{
    void DismissNotifications(TabModule newModule);
}
