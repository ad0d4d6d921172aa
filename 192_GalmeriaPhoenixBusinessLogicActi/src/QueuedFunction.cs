/*
 * Queues a synchronous function as an unstarted Task<T> tracked by the base class. Result blocks
 * through Wait and then returns the function's value, or default when no value is available.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal sealed class QueuedFunction<T> : QueuedAction, IAsyncFunctionResult<T>
{
	public Task<T> ResultTask { get; }

	private QueuedFunction(string context, Task<T> task, IAsyncCausalityTracer tracer) : base(context, task, tracer)
	{
		ResultTask = task;
	}

	public T Result
	{
		get
		{
			Wait();
			lock (LockObject)
			{
				// A cancelled entry, a disposed task, or a faulted or cancelled task gives default
				// instead of throwing.
				if (IsCanceled || ResultTask == null || ResultTask.IsFaulted || ResultTask.IsCanceled)
				{
					return default;
				}

				// When T is itself a task, the tracer links that inner task to the outer one so
				// the causality chain carries on through it.
				if (ResultTask.Result is Task innerTask)
				{
					Tracer.LogManualTaskContinuation(ResultTask, innerTask);
				}
				
				return ResultTask.Result;
			}
		}
	}

	public static QueuedFunction<T> Create(string context, Func<T> func, CancellationToken cancellationToken, IAsyncCausalityTracer tracer) => new(context, new(func, cancellationToken), tracer);
}
