/*
 * Queues an async delegate. Execute starts an empty unstarted task, and the tracked Task is the
 * unwrapped continuation that awaits the delegate, so completion is reported only when the async
 * work itself finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal class QueuedAsyncAction : QueuedAction
{
	private readonly Task startTask;

	private QueuedAsyncAction(string context) : base(context)
	{
	}

	private QueuedAsyncAction(string context, Task startTask, Task waitTask, IAsyncCausalityTracer tracer) : base(context, waitTask, tracer)
	{
		this.startTask = startTask;
	}
	
	public override void Execute()
	{
		startTask.Start();
	}


	public static QueuedAsyncAction Create(string context, Func<Task> action, CancellationToken cancellationToken, IAsyncCausalityTracer tracer)
	{
		void Empty()
		{
		}

		Task startTask = new(Empty, cancellationToken);
		Task waitTask = startTask.ContinueWith(async _ =>
		{
			await action();
		}, cancellationToken).Unwrap();
		return new(context, startTask, waitTask, tracer);
	}
}
