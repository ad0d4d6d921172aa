/*
 * Extends the pending-action wait with two more stages for the same session. It first waits for
 * the ordinary queue, then for the queue keyed by the session id plus "/CALLBACK". Finally it
 * queues an empty action on the current thread's dispatcher at Normal priority and waits for it.
 * That completes once the dispatcher has processed the items ahead of it at that priority or
 * higher. The session id is resolved as in ExecutePendingActionsCommand.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ExecutePendingEventsCommand), IsSingleton = false)]
    public sealed class ExecutePendingEventsCommand : IPhoenixCommand, ILoggable
    {
        private readonly IPendingActionExecutor pendingActionExecutor;
        private readonly IFittingContextController fittingContextController;

        public ILogging Logging { get; private set; }

        public event EventHandler CanExecuteChanged = (object sender, EventArgs args) => { };

        public string Id { get; } = "WaitForPendingEventsInActionQueue";

        [ImportingConstructor]
        public ExecutePendingEventsCommand(IPendingActionExecutor pendingActionExecutor,
            IFittingContextController fittingContextController,
            [Instance(IsOptional = true)] ILogging<ExecutePendingEventsCommand> logging = null)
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
            string sessionId = parameter as string;
            if (string.IsNullOrEmpty(sessionId))
            {
                sessionId = fittingContextController.GetCurrentContext()?.FittingSessionId;
            }

            if (!string.IsNullOrEmpty(sessionId))
            {
                this.Log().Info("START: force execute of all pending actions for session " + sessionId);
                pendingActionExecutor.WaitForPendingActions(sessionId);
                this.Log().Info("END: force execute of all pending actions for session " + sessionId);

                this.Log().Info("START: force schedule of all pending events for session " + sessionId);
                // The same executor is used with a suffixed key, so this drains a separate queue
                // that the log labels as event scheduling.
                pendingActionExecutor.WaitForPendingActions(sessionId + "/CALLBACK");
                this.Log().Info("END: force schedule of all pending events for session " + sessionId);

                this.Log().Info("START: force execute of all scheduled events for session " + sessionId);
                // The empty action does no work of its own; waiting on its completion is what
                // flushes the dispatcher work queued before it.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => { }),
                    System.Windows.Threading.DispatcherPriority.Normal).Wait();
                this.Log().Info("END: force execute of all scheduled events for session " + sessionId);
            }
        }

        [ImportingFactory]
        public delegate ExecutePendingEventsCommand Factory();
    }
}
