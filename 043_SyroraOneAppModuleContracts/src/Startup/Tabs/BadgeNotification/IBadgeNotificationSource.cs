/*
 * An observable integer stream, tagged with one TabModule, plus a parameterless
 * DismissNotification call.
 */
namespace Syrora.OneApp.Module.Contracts.Startup.Tabs.BadgeNotification;

public interface IBadgeNotificationSource : IObservable<int>
{
  TabModule Module { get; }
  void DismissNotification();
}
