using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

/// <summary>
/// Passes task creation and completion on to the tracer implementation when one is composed;
/// without one nothing is traced.
/// </summary>
[Export(typeof(IAsyncCausalityTracer), IsSingleton = true)]
public sealed class AsyncCausalityTracer : IAsyncCausalityTracer
{
	private readonly IAsyncCausalityTracerImplementation implementation;

	[ImportingConstructor]
	public AsyncCausalityTracer([Instance(IsOptional = true)] IAsyncCausalityTracerImplementation implementation = null)
	{
		this.implementation = implementation;
	}

	public void LogTaskCreation(Task task) => implementation?.LogTaskCreation(task);

	public void LogTaskCompletion(Task task) => implementation?.LogTaskCompletion(task);

	public void LogManualTaskContinuation(Task outerTask, Task innerTask) => implementation?.LogManualTaskContinuation(outerTask, innerTask);
}
