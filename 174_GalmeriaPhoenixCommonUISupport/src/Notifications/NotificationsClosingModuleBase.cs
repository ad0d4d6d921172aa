/*
 * On Initialize, asks each injected notification lifetime manager, in array order, to subscribe to
 * its closing events.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Notifications
{
	public abstract class NotificationsClosingModuleBase : Module
	{
		private readonly INotificationLifetimeManager[] closeNotifications;

		public NotificationsClosingModuleBase(INotificationLifetimeManager[] closeNotifications, IModuleSupport moduleSupport)
			: base(moduleSupport)
		{
			this.closeNotifications = closeNotifications;
		}

		public override void Initialize()
		{
			foreach (INotificationLifetimeManager closeNotification in closeNotifications)
			{
				closeNotification.SubscribeToEvents();
			}
		}
	}
}
