using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Takes the notification whose id is the parameter out of the notification center of the current
    /// session.
    /// </summary>
    internal class NotificationCenterCloseCommand : BusinessCommandBase
    {
        public override string Id { get { return "NotificationCenterCloseCommand"; } }

        public override void Execute(object parameter)
        {
            string notificationId = parameter?.ToString();
            if (!string.IsNullOrEmpty(notificationId))
            {
                Get<IEventAggregator>().Publish(new RemoveNotificationCenterMessageEvent
                {
                    FittingSessionId = CurrentContext?.FittingSessionId,
                    NotificationId = notificationId
                });
            }
        }
    }
}
