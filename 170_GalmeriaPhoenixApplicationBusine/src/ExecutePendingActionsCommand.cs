/*
 * Command that blocks until the pending-action executor has worked through the actions queued for
 * a session. It uses the session id given as parameter or, when that is not a non-empty string,
 * the session of the current fitting context. Instances come from the Factory delegate, and the
 * logging dependency is optional.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ExecutePendingActionsCommand), IsSingleton = false)]
    public sealed class ExecutePendingActionsCommand : IPhoenixCommand, ILoggable
    {
        private readonly IPendingActionExecutor pendingActionExecutor;
        private readonly IFittingContextController fittingContextController;

        public ILogging Logging { get; private set; }

        public event EventHandler CanExecuteChanged = (object sender, EventArgs args) => { };

        /// <summary>
        /// The catalog identifies the command by this string, which differs from the class name.
        /// </summary>
        public string Id { get; } = "WaitForPendingActionsInActionQueue";

        [ImportingConstructor]
        public ExecutePendingActionsCommand(IPendingActionExecutor pendingActionExecutor,
            IFittingContextController fittingContextController,
            [Instance(IsOptional = true)] ILogging<ExecutePendingActionsCommand> logging = null)
        {
            this.pendingActionExecutor = pendingActionExecutor;
            this.fittingContextController = fittingContextController;
            Logging = logging;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public bool IsAvailable()
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a string becomes null through the as cast and falls back to
            // the current session.
            string sessionId = parameter as string;
            if (string.IsNullOrEmpty(sessionId))
            {
                sessionId = fittingContextController.GetCurrentContext()?.FittingSessionId;
            }

            // With neither a parameter nor a current session id, Execute returns without waiting
            // or logging.
            if (!string.IsNullOrEmpty(sessionId))
            {
                this.Log().Info("START: force execute of all pending actions for session " + sessionId);
                // Execute returns only after this call returns, so callers can rely on the queue
                // having been processed for this session id.
                pendingActionExecutor.WaitForPendingActions(sessionId);
                this.Log().Info("END: force execute of all pending actions for session " + sessionId);
            }
        }

        /// <summary>
        /// Factory invoked by BusinessLogicCommands during Initialize to obtain a container-built
        /// instance.
        /// </summary>
        [ImportingFactory]
        public delegate ExecutePendingActionsCommand Factory();
    }
}
