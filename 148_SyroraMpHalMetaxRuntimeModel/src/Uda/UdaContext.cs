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

            // The HIID readers build a Version property from its register values (major, minor, revision), each an int,
            // or one int vector; the register converter of a Version property gives either form.
            if (string.Equals("opVersion", methodName, StringComparison.OrdinalIgnoreCase))
            {
                var parts = arguments.Length == 1 && arguments[0] is int[] vector ? vector : Array.ConvertAll(arguments, Convert.ToInt32);
                handleAction(parts.Length switch
                {
                    1 => new Version(parts[0], 0),
                    2 => new Version(parts[0], parts[1]),
                    _ => new Version(parts[0], parts[1], parts[2]),
                });
                return;
            }

            // The HIID writers split a Version property into its register values: the part (0 major, 1 minor, 2 revision)
            // named by the second argument; a revision not given is 0.
            if (string.Equals("opVersionPart", methodName, StringComparison.OrdinalIgnoreCase))
            {
                var version = (Version)arguments[0];
                handleAction(Convert.ToInt32(arguments[1]) switch
                {
                    0 => version.Major,
                    1 => version.Minor,
                    _ => Math.Max(version.Build, 0),
                });
                return;
            }

            // The HIID writers of a Version property kept in one register vector: (major, minor, revision).
            if (string.Equals("opVersionVector", methodName, StringComparison.OrdinalIgnoreCase))
            {
                var version = (Version)arguments[0];
                handleAction(new[] { version.Major, version.Minor, Math.Max(version.Build, 0) });
                return;
            }

            // The HIID writers of a DateTime property kept in one register vector: (year, month, day).
            if (string.Equals("opDateTimeVector", methodName, StringComparison.OrdinalIgnoreCase))
            {
                var date = (DateTime)arguments[0];
                handleAction(new[] { date.Year, date.Month, date.Day });
                return;
            }

            // The HIID readers build a DateTime property from its register vector (year, month, day).
            if (string.Equals("opDateTime", methodName, StringComparison.OrdinalIgnoreCase))
            {
                var parts = arguments.Length == 1 && arguments[0] is int[] date ? date : Array.ConvertAll(arguments, Convert.ToInt32);
                handleAction(new DateTime(parts[0], parts[1], parts[2]));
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
