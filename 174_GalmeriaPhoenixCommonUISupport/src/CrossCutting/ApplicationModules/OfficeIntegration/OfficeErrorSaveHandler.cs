/*
 * Handles CannotSaveDocumentFile errors with the shared error dialog, using the save-failure
 * message key, so Retry appears only for recoverable errors and Ok cancels. It is exported as a
 * singleton both as an office error handler and as a module.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting.ApplicationModules.OfficeIntegration
{
    [Export(typeof(IOfficeErrorHandler), typeof(IPhoenixModule), IsSingleton = true)]
    public class OfficeErrorSaveHandler : OfficeErrorHandlerDialogBase
    {
        protected override string DialogMessageKey { get => "String.Confirmation.OfficeError.Save.Message"; }

        protected override IEnumerable<OfficeError> HandledOfficeErrors => new[] { OfficeError.CannotSaveDocumentFile };

        [ImportingConstructor]
        public OfficeErrorSaveHandler(IModuleSupport moduleSupport, Lazy<IConfirmationService> confirmationService, Lazy<IOfficeErrorManager> officeErrorManager, Lazy<IUsageLoggingCommon> usageLogger)
            : base(moduleSupport, officeErrorManager, confirmationService, usageLogger)
        {
        }
    }
}
