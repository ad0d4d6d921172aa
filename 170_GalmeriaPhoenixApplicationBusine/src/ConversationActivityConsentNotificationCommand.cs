using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Posts the missing conversation-activity consent message to the notification center of the current
    /// session (DataLoggingConsentEvent, as the business logic's consent callback does).
    /// </summary>
    internal class ConversationActivityConsentNotificationCommand : BusinessCommandBase
    {
        public override string Id { get { return "ConversationActivityConsentNotificationCommand"; } }

        public override void Execute(object parameter)
        {
            Get<IEventAggregator>().Publish(new DataLoggingConsentEvent
            {
                FittingSessionId = CurrentContext?.FittingSessionId,
                NotificationId = NotificationCenterMessageConstants.ConversationActivityConsentMissingMessageId
            });
        }
    }
}
