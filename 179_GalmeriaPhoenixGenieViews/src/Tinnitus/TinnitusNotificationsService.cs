/*
 * Supplies the tinnitus warning dialogs that the base service requests through its overridden
 * hooks. The age warning and the read-only warning appear as warning notifications. Leaving with
 * tinnitus muted asks for an error-severity confirmation built from header and message keys. An
 * exceeded safety volume opens a confirmation with the "TinnitusWearingTimeWarningView" view. The
 * services are resolved lazily, only when a warning is shown.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    [Export(typeof(ITinnitusNotificationsService), IsSingleton = true)]
    public class TinnitusNotificationsService : TinnitusNotificationsServiceBase
    {
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;

        /// <summary>
        /// Both confirmations share one "Ok" command with an empty action. Confirming therefore
        /// only dismisses the dialog and changes no settings.
        /// </summary>
        private readonly Dictionary<string, Action> confirmAction = new Dictionary<string, Action> { { "Ok", () => { } } };

        [ImportingConstructor]
        public TinnitusNotificationsService(Lazy<IClientSupport> clientSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<ITinnitusSupport> tinnitusSupport, Lazy<IConfirmationService> confirmationService, Lazy<INotificationService> notificationService, Lazy<INotificationTokensProvider> notificationTokensProvider)
             : base(clientSupport, preferenceManager, tinnitusSupport)
        {
            this.confirmationService = confirmationService;
            this.notificationService = notificationService;
            this.notificationTokensProvider = notificationTokensProvider;
        }

        protected override void ShowAgeWarning()
        {
            // Unlike the read-only warning, this notification is given a token from the provider.
            notificationService.Value.RequestNotification(null, "String.Tinnitus.Under18YearsOldWarning.Description", Severity.Warning, notificationTokensProvider.Value.TinnitusAgeWarning);
        }

        protected override void ShowExitingMuted()
        {
            confirmationService.Value.RequestConfirmation(confirmAction, "String.Tinnitus.LeavingWithMutedTinnitus.Header",
                    "String.Tinnitus.LeavingWithMutedTinnitus.WarningMessage", Severity.Error, true, false);
        }

        /// <summary>
        /// Uses a dedicated view name in place of header and message keys. The dialog's content
        /// comes from that view.
        /// </summary>
        protected override void ShowSafetyVolumeLevelExceeded()
        {
            confirmationService.Value.RequestConfirmation("TinnitusWearingTimeWarningView", confirmAction
                                                          /* isClosable: true dropped: 172's ConfirmationService has no such flag; the Ok command closes it */);
        }

        protected override void ShowReadOnlyWarning()
        {
            // The base shows this once per instance when the instrument's tinnitus settings are read-only;
            // a warning notification, as the age warning.
            notificationService.Value.RequestNotification(null, "String.Tinnitus.ReadOnlyWarning.Description", Severity.Warning);
        }
    }
}
