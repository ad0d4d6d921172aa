/*
 * Declares the hooks that record task creation, task completion and manual continuations, plus a
 * readable causality stack.
 */
#region

using System.Threading.Tasks;

#endregion

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue
{
	public interface IAsyncCausalityTracerImplementation
	{
		string CausalityStack { get; }

		void LogTaskCreation(Task task);
		void LogTaskCompletion(Task task);
		void LogManualTaskContinuation(Task outerTask, Task innerTask);
	}
}
