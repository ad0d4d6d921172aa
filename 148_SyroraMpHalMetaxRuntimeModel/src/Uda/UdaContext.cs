using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    /// <summary>
    /// Context of a workflow run without a hearing instrument connection: it knows only the actions
    /// that need no device. Contexts bound to a connection derive from it and add the device actions.
    /// </summary>
    public class UdaContext : IUdaContext
    {
        public UdaContext(string workflowName, ILoggerProvider loggerProvider)
        {
            WorkflowName = workflowName;
            Logger = loggerProvider?.GetLogger<UdaContext>() ?? new NullLogger();
        }

        protected UdaContext()
            : this(null, null)
        {
        }

        protected string WorkflowName { get; }

        protected ILogger Logger { get; }

        public virtual Task ExecuteActionAsync(string methodName, object[] arguments, Action<object> handleAction, string stepName)
        {
            ExecuteAction(methodName, arguments, handleAction, stepName);
            return Task.CompletedTask;
        }

        public virtual void ExecuteAction(string methodName, object[] arguments, Action<object> handleAction, string stepName)
        {
            if (string.Equals("opNull", methodName, StringComparison.OrdinalIgnoreCase))
            {
                handleAction(null);
                return;
            }

            throw new NotSupportedException($"The action '{methodName}' of step '{stepName}' (workflow '{WorkflowName}') is not known in this context.");
        }

        public virtual Task<IDictionary<string, object>> ExecuteProtocolTaskAsync(string name, IReadOnlyDictionary<string, object> parameters, string stepName)
        {
            throw new NotSupportedException($"The protocol task '{name}' of step '{stepName}' needs a hearing instrument connection (workflow '{WorkflowName}').");
        }

        public virtual Task<IDictionary<string, object>> ExecuteWorkflowTaskAsync(string name, IReadOnlyDictionary<string, object> input, string stepName)
        {
            throw new NotSupportedException($"The workflow task '{name}' of step '{stepName}' needs a hearing instrument connection (workflow '{WorkflowName}').");
        }
    }
}
