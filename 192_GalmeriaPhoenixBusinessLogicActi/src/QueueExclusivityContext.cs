/*
 * Gives a running action exclusive hold of the action queue that it can give up and take back.
 * Start runs the action with this context and waits until either the action ends or Release
 * completes the suspension source, so the queue moves on while the action keeps running. Acquire
 * queues an action that holds the queue again in the same way and returns once that action starts.
 * The two completion sources and the lock tie this together: the suspension source is non-null
 * exactly while some holder occupies the queue.
 */
#region

using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;

#endregion

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal sealed class QueueExclusivityContext : IQueueExclusivityContext, IStartableContext, ILoggable
{
	private Task originalTask;
	private readonly IActionQueue queue;
	private readonly IQueueController controller;

	/// <summary>
	/// Non-null while a holder occupies the queue; completing it ends that hold early, and null
	/// means the queue is released.
	/// </summary>
	private TaskCompletionSource<bool> suspensionTaskSource;

	/// <summary>
	/// Completed when the current holder (Start or the Acquire action) lets go, so Release can wait
	/// for it.
	/// </summary>
	private TaskCompletionSource<bool> startCompletionSource;

	public string Context { get; }

	public ILogging Logging => logging;

	private readonly object suspensionGuard = new();
	private ILogging logging;

	public QueueExclusivityContext(string context, IActionQueue queue, IQueueController controller, ILogging logging)
	{
		Context = context;
		this.queue = queue;
		this.controller = controller;
		this.logging = logging;
		suspensionTaskSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		startCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
	}

	public async Task Start(Func<IQueueExclusivityContext, Task> action)
	{
		this.Log().Debug("QueueExclusivityContext.Start BEGIN");
		Task suspension;
		lock (suspensionGuard)
		{
			suspension = suspensionTaskSource.Task;
		}

		try
		{
			// The action receives this context so its own work can call Release and Acquire.
			originalTask = action(this);
			// Only a still-running task gets the fault continuation; a task that already faulted
			// instead rethrows through the await below.
			if (!originalTask.IsCompleted)
			{
				originalTask.ContinueWith(t =>
				{
					controller.UnhandledExceptionOccured(t.Exception);
				}, TaskContinuationOptions.OnlyOnFaulted);
			}
			// WhenAny returns the first task to finish, and Unwrap turns that into the task
			// itself, so a faulted action rethrows here, while Release ends the wait without
			// stopping the action.
			await Task.WhenAny(originalTask, suspension).Unwrap();
		}
		finally
		{
			lock (suspensionGuard)
			{
				// Marks the queue as released, so a later Release does nothing and a later Acquire
				// can take it again.
				suspensionTaskSource = null;
			}
			startCompletionSource.SetResult(true);
		}
		this.Log().Debug("QueueExclusivityContext.Start END");
	}

	public async Task Release()
	{
		this.Log().Debug("QueueExclusivityContext.Release BEGIN");
		lock (suspensionGuard)
		{
			// Already released or the holder has finished, so there is no hold to end.
			if (suspensionTaskSource == null)
			{
				this.Log().Debug("QueueExclusivityContext.Release END - Nothing To Do");

				return;
			}

			suspensionTaskSource.SetResult(true);
		}

		// Release returns only after the holder has actually let go of the queue.
		await startCompletionSource.Task;
		startCompletionSource = null;

		this.Log().Debug("QueueExclusivityContext.Release END");
	}

	public async Task Acquire()
	{
		this.Log().Debug("QueueExclusivityContext.Acquire BEGIN");
		Task suspension;
		lock (suspensionGuard)
		{
			// A non-null source means this context still holds the queue, so there is nothing to
			// acquire.
			if (suspensionTaskSource != null)
			{
				this.Log().Debug("QueueExclusivityContext.Acquire END - Nothing To Do");

				return;
			}

			// New sources are created under the lock so the holder queued below and a later
			// Release share the same pair.
			suspensionTaskSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
			suspension = suspensionTaskSource.Task;
			startCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		}

		// Completed when the queued action starts running, which means this context holds the
		// queue again.
		TaskCompletionSource<bool> executionResultSource = new();

		this.Log().Debug("QueueExclusivityContext.Acquire QueueAsyncAction");
		queue.QueueAsyncAction(Context, async () =>
		{
			executionResultSource.SetResult(true);
			try
			{
				// Holds the queue until the original work ends or Release is called again; with no
				// Unwrap here, a fault in the original task is not rethrown.
				await Task.WhenAny(originalTask, suspension);
			}
			finally
			{
				lock (suspensionGuard)
				{
					suspensionTaskSource = null;
				}
				startCompletionSource.SetResult(true);
			}
		}, "Acquire");

		// Returns when the queued action has started, not when it finishes.
		await executionResultSource.Task;
		this.Log().Debug("QueueExclusivityContext.Acquire END");
	}
}
