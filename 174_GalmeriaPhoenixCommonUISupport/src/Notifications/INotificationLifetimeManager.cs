/*
 * Contract whose one member starts notification lifetime handling by subscribing to events.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Notifications;

public interface INotificationLifetimeManager
{
  public void SubscribeToEvents();
}
