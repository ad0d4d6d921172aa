namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The consent notification's action when the data-logging summary page is on: goes to the summary.
    /// </summary>
    internal class ConversationActivityConsentNotificationSummaryNavigationCommand : ConversationActivityConsentNotificationNavigationCommand
    {
        public override string Id { get { return "ConversationActivityConsentNotificationSummaryNavigationCommand"; } }

        protected override string NavigationCommandId { get { return "To_DataLoggingSummary"; } }
    }
}
