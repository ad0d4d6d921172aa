using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting.ApplicationModules.OfficeIntegration
{
    /// <summary>
    /// Base class for office error handlers. Provides default subscription to OfficeErrorRetrySuccessfulEvent.
    /// </summary>
    public abstract class OfficeErrorHandlerBase : Module, IOfficeErrorHandler
    {
        /// <summary>
        /// Lazy so the usage logger is resolved only when an error is first reported.
        /// </summary>
        protected Lazy<IUsageLoggingCommon> UsageLogger { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeErrorHandlerBase"/> class.
        /// </summary>
        public OfficeErrorHandlerBase(IModuleSupport moduleSupport, Lazy<IUsageLoggingCommon> usageLogger) : base(moduleSupport)
        {
            UsageLogger = usageLogger;
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            // Each handler logs a successful retry only for the errors it declares, so one event
            // reaches every handler but is logged by the one concerned.
            SubscribeToEvent<OfficeErrorRetrySuccessfulEvent>(OnOfficeErrorRetrySuccessful, EventThread.CurrentThread);
        }

        /// <summary>
        /// Handles successful retry after an office error.
        /// </summary>
        protected virtual void OnOfficeErrorRetrySuccessful(OfficeErrorRetrySuccessfulEvent e)
        {
            if (HandledOfficeErrors.Contains(e.OfficeError))
            {
                UsageLogger.Value.OfficeErrorRetrySuccessful(e.OfficeError.ToString(), e.Source);
            }
        }

        /// <summary>
        /// Gets the collection of office errors that this handler assosiated with.
        /// </summary>
        protected abstract IEnumerable<OfficeError> HandledOfficeErrors { get; }

        /// <inheritdoc/>
        public bool CanHandle(OfficeError officeError) => HandledOfficeErrors?.Contains(officeError) ?? false;

        /// <inheritdoc/>
        public void Execute(OfficeError officeError, OfficeConnectionKey key, bool canRecover, string retryId, string source)
        {
            // Callers are expected to check CanHandle first; a wrong error type is a programming
            // error and throws, listing the accepted values.
            if (!CanHandle(officeError))
            {
                var possibleValues = string.Join(", ", HandledOfficeErrors);
                throw new ArgumentException($"This handler cannot handle office error {officeError}. Possible values: [{possibleValues}]");
            }

            ExecuteHandler(officeError, key, canRecover, retryId, source);
        }

        protected abstract void ExecuteHandler(OfficeError officeError, OfficeConnectionKey key, bool canRecover, string retryId, string source);
    }
}
