/*
 * Adds a data-logging consent notification to the notification-centre behaviour of the base class,
 * and removes notifications by id on request. The class is exported both as a module and as
 * INotificationCenter, so one singleton instance fills both roles. Initialize runs the base setup
 * and then subscribes to the two events handled here.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using System;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), typeof(INotificationCenter), IsSingleton = true)]
    public class NotificationCenterCommands : NotificationCenterCommandsBase
    {
        /// <summary>
        /// The single entry is the view name QuickToolsView; how the list is applied is decided by
        /// the base class.
        /// </summary>
        protected override string[] OverlayBlacklist { get; } =
        {
            "QuickToolsView",
        };
        protected override string CommandId => "MenuAndToolBar.NotificationCenter";

        [ImportingConstructor]
        public NotificationCenterCommands(Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<INavigationControl> navigationControl,
            Lazy<ITimerProvider> timerProvider,
            Lazy<IDialogsAndBannersTracker> dialogsAndBannersTracker,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<NotificationCenterCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, navigationControl, timerProvider,
                dialogsAndBannersTracker, moduleSupport, logging?.Value) { }

        public override void Initialize()
        {
            // The base setup runs before the extra subscriptions.
            base.Initialize();
            // No thread is given for this subscription, unlike the removal handler, which runs on
            // the UI thread.
            SubscribeToEvent<DataLoggingConsentEvent>(DisplayDataLoggingConsentMessage);
            SubscribeToEvent<RemoveNotificationCenterMessageEvent>(OnRemoveNotification, EventThread.UIThread);
        }

        private void DisplayDataLoggingConsentMessage(DataLoggingConsentEvent ev)
        {
            // The feature toggle chooses which registered navigation command the notification's
            // action will run.
            var navigationCommand = IsFeatureEnabled(FeatureName.ConversationActivityNotificationSummaryPage) ? GetCommand("ConversationActivityConsentNotificationSummaryNavigationCommand") :
                GetCommand("ConversationActivityConsentNotificationNavigationCommand");
            // Wraps the navigation command in a new UICommand that carries its own label key, so
            // it appears as the notification's action.
            var action = new UICommand(navigationCommand) { LabelKey = "String.DataLogging.NotificationCenter.ConversationActivity.GoToDataLogging.Label" };

            // The notification reuses the event's id, so a later
            // RemoveNotificationCenterMessageEvent with the same id can remove it.
            PushNotification(new NotificationRequest(ev.NotificationId,
                "String.DataLoggingSummary.Command.ConvTrackingConsent.Title",
                "String.DataLogging.NotificationCenter.ConversationActivity.Label",
                null,
                action));
        }

        private void OnRemoveNotification(RemoveNotificationCenterMessageEvent notification)
        {
            RemoveNotification(notification.NotificationId);
        }
    }
}
