using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    /// <summary>
    /// The services that a workflow run can use: actions, protocol tasks and sub-workflows. Each
    /// call takes the step name, which ties a failure to its step. The async and sync forms of the
    /// action call take the same arguments, and the result goes to handleAction instead of being
    /// returned.
    /// </summary>
    public interface IUdaContext
	{
		/// <summary>
		/// Executes the action asynchronous.
		/// </summary>
		/// <param name="methodName">Name of the method.</param>
		/// <param name="arguments">The arguments.</param>
		/// <param name="handleAction">The handle action.</param>
		/// <param name="stepName">Name of the step.</param>
		/// <returns></returns>
		Task ExecuteActionAsync(string methodName, object[] arguments, Action<object> handleAction, string stepName);

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="arguments">The arguments.</param>
        /// <param name="handleAction">The handle action.</param>
        /// <param name="stepName">Name of the step.</param>
        /// <returns></returns>
        void ExecuteAction(string methodName, object[] arguments, Action<object> handleAction, string stepName);

        /// <summary>
        /// Executes the protocol task asynchronous.
        /// </summary>
        /// <param name="name">The name of the protocol task.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="stepName">Name of the step.</param>
        Task<IDictionary<string, object>> ExecuteProtocolTaskAsync(string name, IReadOnlyDictionary<string, object> parameters, string stepName);

        /// <summary>
        /// Executes the sub workflow asynchronous.
        /// </summary>
        /// <param name="name">The name of the workflow.</param>
        /// <param name="input">The input.</param>
        /// <param name="stepName">Name of the step.</param>
        Task<IDictionary<string, object>> ExecuteWorkflowTaskAsync(string name, IReadOnlyDictionary<string, object> input, string stepName);
    }
}
