/*
 * Wraps an unstarted Task as a queue entry. The constructor attaches a completion continuation and
 * logs creation with the causality tracer, Execute starts the task, and completion raises
 * OnActionCompleted with the task's exception if it faulted. Cancel sets a flag and signals a wait
 * handle so Wait returns early. Dispose saves the faulted state and drops the task, after which
 * IsFaulted and Wait rely on that saved state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal interface IAsyncActionResult : IActionToken
{
	Task Task { get; }
}

internal class QueuedAction : IAsyncActionResult, IQueuedAction
{
	protected readonly IAsyncCausalityTracer Tracer;

	private bool isFaulted = false;
	/// <summary>
	/// Kept as an int for Interlocked; 1 means cancelled.
	/// </summary>
	private int isCanceled = 0;

	public Task Task { get; private set; }
	public string Context { get; }
	public Guid Id { get; } = Guid.NewGuid();

	protected readonly object LockObject = new();
	private readonly AutoResetEvent cancelHandle = new(false);

	protected QueuedAction(string context)
	{
		Context = context;
	}

	protected QueuedAction(string context, Task task, IAsyncCausalityTracer tracer) : this(context)
	{
		Tracer = tracer;

		Task = task;
		task.ContinueWith(ExecutionCompleted);
		tracer.LogTaskCreation(task);
	}

	public virtual void Execute()
	{
		// The task must still be unstarted, because Task.Start throws on a task that is already
		// running or finished.
		Task.Start();
	}

	public void Dispose()
	{
		if (Task == null)
		{
			return;
		}

		// Checked again under the lock because another thread may have disposed between the first
		// check and taking the lock.
		lock (LockObject)
		{
			if (Task == null)
			{
				return;
			}

			// Saved before the task is dropped so IsFaulted still answers after disposal.
			isFaulted = Task.IsFaulted;
			// Task.Dispose throws on an unfinished task, so only completed ones are disposed.
			if (Task.IsCompleted)
			{
				Task.Dispose();
			}

			cancelHandle.Dispose();
			Task = null;
		}
	}

	public bool IsFaulted
	{
		get
		{
			if (Task == null)
			{
				return isFaulted;
			}

			lock (LockObject)
			{
				if (Task == null)
				{
					return isFaulted;
				}
				return Task.IsFaulted;
			}
		}
	}

	public void Wait()
	{
		if (Task == null)
		{
			return;
		}

		lock (LockObject)
		{
			if (Task == null)
			{
				return;
			}

			try
			{
				if (!Task.IsFaulted && !IsCanceled)
				{
					// Blocks until either the task completes or Cancel signals the handle.
					WaitHandle.WaitAny(new[] { cancelHandle, ((IAsyncResult)Task).AsyncWaitHandle });
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// With comparand 1 the exchange writes back the current value, so this is just an atomic read
	/// that is true once Cancel has stored 1.
	/// </summary>
	public bool IsCanceled => Interlocked.CompareExchange(ref isCanceled, isCanceled, 1) == 1;

	public void Cancel()
	{
		// After Dispose the handle is gone and Set throws; that is ignored because the flag has
		// already been set.
		try
		{
			Interlocked.Exchange(ref isCanceled, 1);
			cancelHandle.Set();
		}
		catch (ObjectDisposedException)
		{
		}
	}

	public event EventHandler<ActionCompletedEventArgs> OnActionCompleted;

	public static QueuedAction Create(string context, Action action, CancellationToken cancellationToken, IAsyncCausalityTracer tracer) => new(context, new(action, cancellationToken), tracer);

	private void ExecutionCompleted(Task task)
	{
		Tracer.LogTaskCompletion(task);

		// Only a faulted task passes its exception; cancelled and successful tasks report null.
		AggregateException eventException = task.IsFaulted && !task.IsCanceled ? task.Exception : null;
		OnActionCompleted?.Invoke(this, new(this, eventException));
	}
}
