/*
 * Runs a wizard navigation flow: each action whose guard condition passes is executed as a named
 * command from the catalog, and after each one a wait command is run against the fitting session's
 * action queue and the office session's queue, each with its callback queue. Started and finished
 * events bracket the run. Queue ids are read from the current fitting context at every wait.
 */
using System;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Manages navigation to the next wizard step within the application.
    /// </summary>
    [Export(typeof(INavigationFlowController), IsSingleton = true)]
    public class NavigationFlowController : INavigationFlowController, ILoggable
    {
        [ImportingConstructor]
        public NavigationFlowController(
            ICommandCatalog commandCatalog,
            IConditionCatalog conditionCatalog,
            IFittingContextController fittingContext,
            IEventAggregator eventAggregator,
            [Instance(IsOptional = true)]ILogging<NavigationFlowController> logging = null)
        {
            m_commandCatalog = commandCatalog;
            m_conditionCatalog = conditionCatalog;
            m_fittingContext = fittingContext;
            m_eventAggregator = eventAggregator;
            Logging = logging;
        }

        public NavigationFlowResult Execute(NavigationFlowAction[] actions)
        {
            // Rejects an array that IsNullOrEmpty flags before any event is published.
            if (actions.IsNullOrEmpty())
            {
                throw new InvalidOperationException("Navigation flow executed with empty actions!");
            }

            m_eventAggregator.Publish(new NotifyNavigationFlowStartedEvent());
            this.Log().Info("NavigationFlow: started");
            foreach (NavigationFlowAction action in actions)
            {
                if (CanExecute(action.GuardId))
                {
                    this.Log().Info($"NavigationFlow: {action.ActionName} executing....");
                    // If the first element's guard fails, its extra wait is not done.
                    if (action == actions[0])
                    {
                        // Perform an additional wait of all pending actions in the context of the fitting session before executing the first action
                        this.Log().Info($"NavigationFlow: Performing additional wait before first action.");
                        WaitForPendingActions();
                    }

                    Execute(action.ActionName);
                    WaitForPendingActions();

                    this.Log().Info($"NavigationFlow: {action.ActionName} execution finished.");
                }
            }

            // There is no try/finally, so an exception from a command or wait propagates and this
            // event is not published; otherwise the result is always Success.
            m_eventAggregator.Publish(new NotifyNavigationFlowFinishedEvent());
            this.Log().Info("NavigationFlow: finished");
            return NavigationFlowResult.Success;
        }

        /// <summary>
        /// Runs the named command with a null parameter; the cast throws InvalidCastException if
        /// the catalog returns something that is not an ICommand.
        /// </summary>
        private void Execute(string name)
        {
            ((ICommand)m_commandCatalog.GetCommand(name)).Execute(null);
        }

        /// <summary>
        /// A null or empty guard always allows the action; a guard id missing from the catalog
        /// blocks it, and otherwise the condition is evaluated with null.
        /// </summary>
        private bool CanExecute(string guard)
        {
            if (string.IsNullOrEmpty(guard))
            {
                return true;
            }

            Func<object, bool> condition;
            return m_conditionCatalog.TryGetCondition(guard, out condition) && condition(null);
        }

        private void WaitForPendingActions()
        {
            // One wait command serves both queues; a queue is skipped when its context id is null
            // or empty.
            var command = m_commandCatalog.GetCommand("WaitForPendingActionsInActionQueue");

            // Wait for all pending actions in the context of the current fitting session
            WaitForPendingActionsOnQueue(command, SessionId);

            // Wait for pending actions in the current Noah office session
            WaitForPendingActionsOnQueue(command, GetOfficeQueueContext());
        }

        private static void WaitForPendingActionsOnQueue(IPhoenixCommand command, string actionQueueContextId)
        {
            if (string.IsNullOrEmpty(actionQueueContextId))
            {
                return;
            }

            // Besides the fittingsession, subscribe to all actions in the callback queue, as they might 
            // be related to doing work on the workingQueue.
            ((ICommand)command).Execute(actionQueueContextId);
            ((ICommand)command).Execute(actionQueueContextId + "/CALLBACK");
        }

        private string GetOfficeQueueContext()
        {
            OfficeConnectionKey officeConnectionKey = m_fittingContext.GetCurrentContext()?.ClientId?.ConnectionKey;
            if (officeConnectionKey == null)
            {
                return null;
            }

            // Example: ConnectionData "srv" and ModuleId 3 give "srv/3", so the waits target
            // "srv/3" and "srv/3/CALLBACK".
            return $"{officeConnectionKey.ConnectionData}/{officeConnectionKey.ModuleId}";
        }

        /// <summary>
        /// Read again on every access, so each wait uses the session current at that moment; null
        /// when there is no context.
        /// </summary>
        private string SessionId => m_fittingContext.GetCurrentContext()?.FittingSessionId;

        public ILogging Logging { get; private set; }
        private readonly ICommandCatalog m_commandCatalog;
        private readonly IConditionCatalog m_conditionCatalog;
        private readonly IFittingContextController m_fittingContext;
        private readonly IEventAggregator m_eventAggregator;
    }
}
