using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    /// <summary>
    /// UDA argument to invoke an Action
    /// </summary>
    internal class UdaArgumentAction : UdaArgumentBase
    {
        /// <summary>
        /// Name of Action to invoke
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Arguments to Action
        /// </summary>
        public IEnumerable<IUdaArgument> Arguments { get; set; }

        /// <summary>
        /// Gets the value of the argument
        /// </summary>
        /// <param name="inputs">Resolved inputs to the UDA</param>
        /// <param name="context">UDA context</param>
        /// <param name="stepName">Name of step</param>
        public override object GetValue(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName)
        {
            // Arguments are evaluated last to first, but because ToArray on a Stack returns items
            // in pop order, the array keeps declaration order: A, B, C are pushed as C, B, A and
            // come back as [A, B, C].
            var argStack = new Stack<object>();
            // Errors from evaluating nested arguments happen outside the try, so they reach the
            // caller without the action wrapper.
            foreach (var a in Arguments.Reverse())
            {
                var val = a.GetValue(inputs, context, stepName);
                argStack.Push(val);
            }

            try
            {
                object res = null;
                context.ExecuteAction(Action, argStack.ToArray(), (o) => res = o, stepName);
                // Only "opNull", matched case-insensitively, may yield null here. Any other null
                // result is an error, and it is wrapped with the action name below.
                if (res == null && !String.Equals("opNull", Action, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Uda argument did not evaluate to a value");
                }
                return res;
            }
            catch (Exception e)
            {
                var ex = new WorkflowActivityException($"Failed to get value for action: {Action}", e);
                throw ex;
            }
        }

        public override async Task<object> GetValueAsync(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName)
        {
            Stack<object> arguments = new Stack<object>();
            foreach (var argument in Arguments.Reverse())
            {
                object argumentValue = await argument.GetValueAsync(inputs, context, stepName).ConfigureAwait(false);
                arguments.Push(argumentValue);
            }

            try
            {
                object res = null;
                await context.ExecuteActionAsync(Action, arguments.ToArray(), (o) => res = o, stepName).ConfigureAwait(false);
                // Only "opNull", matched case-insensitively, may yield null here. Every other
                // action must produce a value.
                if (res == null && !String.Equals("opNull", Action, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Uda argument did not evaluate to a value");
                }

                return res;
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                var ex = new WorkflowActivityException($"Failed to get value for action: {Action}", e);
                throw ex;
            }
        }

        /// <summary>
        /// Gets a string value of the argument
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Argument action, Inlet: '{0}', Action: '{1}'", this.Name, this.Action);
        }
    }
}
