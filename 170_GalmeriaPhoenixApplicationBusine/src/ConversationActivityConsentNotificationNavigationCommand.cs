/*
 * Takes the consent-missing message out of the current session's notification center, then looks
 * up the command named by NavigationCommandId in the command catalog and runs it if it exists and
 * can execute. The summary subclass changes only that id, so both commands share the same removal
 * and navigation steps.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The consent notification's action: takes down the consent message and moves the workflow to the
    /// data-logging step.
    /// </summary>
    internal class ConversationActivityConsentNotificationNavigationCommand : BusinessCommandBase
    {
        public override string Id { get { return "ConversationActivityConsentNotificationNavigationCommand"; } }

        /// <summary>
        /// Virtual so a subclass can choose another navigation target without repeating Execute;
        /// the summary subclass returns "To_DataLoggingSummary".
        /// </summary>
        protected virtual string NavigationCommandId { get { return "To_DataLogging"; } }

        public override void Execute(object parameter)
        {
            // The removal is published first and in every case, even when the navigation below
            // does not run; without a current context the session id sent is null.
            Get<IEventAggregator>().Publish(new RemoveNotificationCenterMessageEvent
            {
                FittingSessionId = CurrentContext?.FittingSessionId,
                NotificationId = NotificationCenterMessageConstants.ConversationActivityConsentMissingMessageId
            });

            IPhoenixCommand navigation;
            // If the catalog has no such command or it cannot execute, nothing further happens and
            // no error is raised.
            if (Get<ICommandCatalog>().TryGetCommand(NavigationCommandId, out navigation) && navigation.CanExecute(null))
            {
                navigation.Execute(null);
            }
        }
    }
}
