/*
 * Shows a spoken-notification warning in the notification center and gives it a button that
 * navigates to the audible indicators view. Initialize does nothing unless the
 * UploadSpokenNotifications feature is on. Otherwise it registers two navigation commands by id
 * and subscribes to SpokenNotificationCenterEvent. The event handler looks those commands up by id
 * and passes title and message keys to the derived DisplayMessage. The navigation target comes
 * from the three abstract properties: a tool name, an optional tab name, and a flag that picks
 * between them.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    public abstract class SpokenNotificationCenterEventHandlersBase : Module
    {
        /// <summary>
        /// nameof yields the identifier text itself, so each constant equals its own name and is
        /// compared against ev.NotificationId in the handler's switch.
        /// </summary>
        private const string NewPackageAvailable = nameof(NewPackageAvailable);
        private const string LanguagePackageCorrupt = nameof(LanguagePackageCorrupt);
        private const string LanguageDiffer = nameof(LanguageDiffer);

        private readonly Lazy<IViewController> viewController;
        private readonly Notification.NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory;

        /// <summary>
        /// Holds the most recently created navigation wrapper. The start-update command's follow-up
        /// action resets it to null.
        /// </summary>
        private Notification.INavigateToStateCommandWrapper navigateToStateCommandWrapper;

        protected SpokenNotificationCenterEventHandlersBase(
            Lazy<IViewController> viewController,
            IModuleSupport moduleSupport,
            Notification.NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory) : base(moduleSupport)
        {
            this.viewController = viewController;
            this.navigateToStateCommandWrapperFactory = navigateToStateCommandWrapperFactory;
        }

        public override void Initialize()
        {
            if (!IsFeatureEnabled(FeatureName.UploadSpokenNotifications))
                return;

            // Commands are registered before the subscription, so GetCommand in the handler can
            // find both ids by the time an event arrives.
            RegisterNotificationCommands();
            SubscribeToEvent<SpokenNotificationCenterEvent>(DisplaySpokenNotificationWarningMessage, EventThread.CurrentThread);
        }

        private void DisplaySpokenNotificationWarningMessage(SpokenNotificationCenterEvent ev)
        {
            // The feature toggle was checked once at Initialize, but this condition is evaluated
            // on every event. Events that arrive while spoken notifications are disabled are
            // dropped.
            if (!EvaluateCondition("IsSpokenNotificationEnabled"))
                return;

            // This is the default button, which only navigates. It is used for
            // LanguagePackageCorrupt, LanguageDiffer and any unmatched id.
            UICommand messageCommand = new UICommand(GetCommand("SpokenNotificationConflictGoToBeepsViewCommand"))
            {
                LabelKey = "String.SpokenNotification.NotificationCenter.ConversationActivity.GoToIndicators.Label"
            };

            string messageKey = string.Empty;
            string titleKey = string.Empty;
            switch (ev.NotificationId)
            {
                case NewPackageAvailable:
                    // Only a new package swaps in the command whose navigation is followed by
                    // opening the upload dialog.
                    messageCommand = new UICommand(GetCommand("SpokenNotificationConflictGoToBeepsStartUpdateViewCommand"))
                    {
                        LabelKey = "String.SpokenNotification.NotificationCenter.ConversationActivity.GoToIndicators.Label"
                    };
                    messageKey = "String.SpokenNotification.NotificationCenter.UploadNewVersion.Label";
                    titleKey = "String.SpokenNotification.Command.UpdateAvailable.Title";
                    break;
                case LanguagePackageCorrupt:
                    titleKey = "String.SpokenNotification.Command.Error.Title";
                    messageKey = "String.SpokenNotification.NotificationCenter.LanguagePackageCorrupt.Label";
                    break;
                case LanguageDiffer:
                    titleKey = "String.SpokenNotification.Command.Conflict.Title";
                    messageKey = "String.SpokenNotification.NotificationCenter.LanguageDiffer.Label";
                    break;
            }

            // An id that matches no case still reaches DisplayMessage, with both keys left at
            // their initial value.
            DisplayMessage(ev.NotificationId, titleKey, messageKey, messageCommand);
        }

        private void RegisterNotificationCommands()
        {
            RegisterCommand(new UICommand(() => NavigateToAudibleIndicatorsView())
            {
                Id = "SpokenNotificationConflictGoToBeepsViewCommand"
            });

            RegisterCommand(new UICommand(() => NavigateToAudibleIndicatorsView(() =>
            {
                // Once the panel is entered, the upload dialog opens with "InitByConflict" as its
                // argument. The stored wrapper is then dropped because its work is done.
                viewController.Value.ActivateView("UploadSpokenNotificationDialog", null, "InitByConflict");
                navigateToStateCommandWrapper = null;
            }))
            {
                Id = "SpokenNotificationConflictGoToBeepsStartUpdateViewCommand"
            });
        }

        private void NavigateToAudibleIndicatorsView(Action actionAfterEnterPanel = null)
        {
            // In tab mode the follow-up action is passed as the fourth argument together with the
            // tab name, and the second argument is a no-op. Otherwise the follow-up (or a no-op
            // when null) is passed as the second argument, with no tab.
            if (NavigateToTab)
            {
                navigateToStateCommandWrapper = navigateToStateCommandWrapperFactory(NavigateToToolName, () => { }, NavigateToTabName, actionAfterEnterPanel);
            }
            else
            {
                navigateToStateCommandWrapper = navigateToStateCommandWrapperFactory(NavigateToToolName, actionAfterEnterPanel ?? (() => { }), null, null);
            }
            navigateToStateCommandWrapper.Execute();
        }

        protected abstract void DisplayMessage(string messageId, string titleKey, string messageKey, UICommand messageCommand);
        protected abstract string NavigateToToolName { get; set; }
        protected abstract string NavigateToTabName { get; set; }
        protected abstract bool NavigateToTab { get; set; }
    }
}
