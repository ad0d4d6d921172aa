/*
 * Shows a modal error dialog when a handled office error reaches ExecuteHandler, and turns the
 * user's button choice into a call on the office error manager. ExecuteHandler builds the
 * confirmation with the fixed view name and title key plus the subclass's message key. It passes
 * as state a map from button label to action, built by GetDialogActions. Subclasses supply
 * DialogMessageKey and HandledOfficeErrors, and may override the two button actions.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting.ApplicationModules.OfficeIntegration
{
    public abstract class OfficeErrorHandlerDialogBase : OfficeErrorHandlerBase
    {
        private readonly Lazy<IOfficeErrorManager> officeErrorManager;
        private readonly Lazy<IConfirmationService> confirmationService;

        private const string DialogTitleKey = "String.Confirmation.Title.Error";

        /// <summary>
        /// Resource key for the dialog body, paired with the shared error title key.
        /// </summary>
        protected abstract string DialogMessageKey { get; }

        public OfficeErrorHandlerDialogBase(IModuleSupport moduleSupport, Lazy<IOfficeErrorManager> officeErrorManager, 
            Lazy<IConfirmationService> confirmationService, Lazy<IUsageLoggingCommon> usageLogger) : base(moduleSupport, usageLogger)
        {
            this.officeErrorManager = officeErrorManager;
            this.confirmationService = confirmationService;
        }

        protected virtual void OkButtonAction(OfficeConnectionKey connectionKey, string retryId)
        {
            officeErrorManager.Value.Cancel(connectionKey, retryId);
        }
        protected virtual void RetryButtonAction(OfficeConnectionKey connectionKey, string retryId)
        {
            officeErrorManager.Value.Retry(connectionKey, retryId);
        }

        private Dictionary<string, Action> GetDialogActions(OfficeError officeError, OfficeConnectionKey connectionKey, bool canRecover, string retryId, string source)
        {
            var dialogActions = new Dictionary<string, Action>();

            // Retry is offered only when the error is recoverable; otherwise the map holds just
            // Ok.
            if (canRecover)
            {
                // Each action runs the overridable button method first, then logs the button label
                // with the error and source.
                dialogActions.Add("Retry", () =>
                {
                    RetryButtonAction(connectionKey, retryId);
                    UsageLogger.Value.OfficeErrorUserActionTaken(officeError.ToString(), "Retry", source);
                });
            }

            // By default Ok cancels the pending operation for this connection and retry id.
            dialogActions.Add("Ok", () =>
            {
                OkButtonAction(connectionKey, retryId);
                UsageLogger.Value.OfficeErrorUserActionTaken(officeError.ToString(), "Ok", source);
            });

            return dialogActions;
        }

        protected override void ExecuteHandler(OfficeError officeError, OfficeConnectionKey key, bool canRecover, string retryId, string source)
        {
            confirmationService.Value.Builder()
                .UseConfirmationView("OfficeErrorView")
                .WithTitleAndContentKeys(DialogTitleKey, DialogMessageKey)
                .WithState(GetDialogActions(officeError, key, canRecover, retryId, source))
                .ShowModal();
        }
    }
}
