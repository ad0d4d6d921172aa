/*
 * Runs work in order within each context: every context keeps a linked list of pending actions and
 * at most one running action, and the next action starts only when the running one reports
 * completion through its event. Priority actions go in after earlier priority actions but before
 * ordinary ones. Blocking, cancellation and idle waits all work on the same per-context state
 * under one lock, and unhandled failures go to the log and to each registered callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

/// <summary>
/// Runs the queued actions of each context one after another, in the order queued; priority actions
/// go before the ordinary ones still waiting. Different contexts run side by side on the thread pool.
/// A blocked context keeps its actions until it is unblocked.
/// </summary>
[Export(typeof(IActionQueue), typeof(IAwaitableActionQueue), typeof(IActionQueueBlockingController), IsSingleton = true)]
public sealed class ActionQueue : IActionQueue, IAwaitableActionQueue, IActionQueueBlockingController, IQueueController, ILoggable
{
	/// <summary>
	/// Created on first use of a context name and guarded by syncRoot.
	/// </summary>
	private sealed class ContextQueue
	{
		public readonly LinkedList<IQueuedAction> Pending = new();
		/// <summary>
		/// The last node of the priority block at the head of Pending, or null when no priority
		/// action is waiting.
		/// </summary>
		public LinkedListNode<IQueuedAction> LastPriority;
		public IQueuedAction Running;
		/// <summary>
		/// Counts nested blocks; the context runs again only when the count is back to zero.
		/// </summary>
		public int BlockCount;
		/// <summary>
		/// Replaced after each cancel, so actions queued later get a fresh token.
		/// </summary>
		public CancellationTokenSource Cancellation = new();
		public readonly List<TaskCompletionSource<bool>> IdleWaiters = new();
		public bool IsIdle => Running == null && Pending.Count == 0;
	}

	private readonly object syncRoot = new();
	private readonly Dictionary<string, ContextQueue> contexts = new();
	private readonly List<IActionQueueCallback> callbacks = new();
	private readonly IAsyncCausalityTracer tracer;
	/// <summary>
	/// Volatile because Enqueue and the properties read it without the lock.
	/// </summary>
	private volatile bool stopped;

	[ImportingConstructor]
	public ActionQueue(IAsyncCausalityTracer tracer, [Instance(IsOptional = true)] ILogging<ActionQueue> logging = null)
	{
		this.tracer = tracer ?? new AsyncCausalityTracer();
		Logging = logging;
	}

	public ILogging Logging { get; }

	public bool IsQueueStopped => stopped;

	public bool IsCancellationRequested => stopped;

	public IActionToken QueueAction(string context, Action action, string callerName = null)
		=> Enqueue(context, false, callerName, token => QueuedAction.Create(context, action, token, tracer));

	public IActionToken QueuePriorityAction(string context, Action action, string callerName = null)
		=> Enqueue(context, true, callerName, token => QueuedAction.Create(context, action, token, tracer));

	public IActionToken QueueAsyncAction(string context, Func<Task> action, string callerName = null)
		=> Enqueue(context, false, callerName, token => QueuedAsyncAction.Create(context, action, token, tracer));

	public IActionToken QueuePriorityAsyncAction(string context, Func<Task> action, string callerName = null)
		=> Enqueue(context, true, callerName, token => QueuedAsyncAction.Create(context, action, token, tracer));

	public IActionToken QueueYieldableAsyncAction(string context, Func<IQueueExclusivityContext, Task> action, string callerName = null)
	{
		IStartableContext exclusivityContext = new QueueExclusivityContext(context, this, this, Logging);
		return QueueAsyncAction(context, () => exclusivityContext.Start(action), callerName);
	}

	public void InvokeBackgroundAction(string context, Func<IAwaitableActionQueue, Task> action, string callerName = null)
	{
		this.Log().Debug($"ActionQueue: background action from {callerName} for context {context}");
		// Not queued: it runs on the thread pool at once, outside any context order, and a fault
		// reaches the callbacks as the task's AggregateException.
		Task.Run(() => action(this)).ContinueWith(t => UnhandledException(context, t.Exception), TaskContinuationOptions.OnlyOnFaulted);
	}

	public IFunctionToken<T> QueueFunction<T>(string context, Func<T> func, string callerName = null)
		=> (IFunctionToken<T>)Enqueue(context, false, callerName, token => QueuedFunction<T>.Create(context, func, token, tracer));

	public IFunctionToken<T> QueuePriorityFunction<T>(string context, Func<T> func, string callerName = null)
		=> (IFunctionToken<T>)Enqueue(context, true, callerName, token => QueuedFunction<T>.Create(context, func, token, tracer));

	public Task QueueAwaitableAction(string context, Action action, string callerName = null)
		=> ((IAsyncActionResult)QueueAction(context, action, callerName)).Task;

	public Task<TResult> QueueAwaitableFunction<TResult>(string context, Func<TResult> func, string callerName = null)
		=> ((IAsyncFunctionResult<TResult>)QueueFunction(context, func, callerName)).ResultTask;

	public void CancelAll(string context)
	{
		List<IQueuedAction> canceled;
		lock (syncRoot)
		{
			if (!contexts.TryGetValue(context, out var queue))
			{
				return;
			}

			// Only pending actions are removed; a running action goes on, but its token is
			// canceled.
			canceled = queue.Pending.ToList();
			queue.Pending.Clear();
			queue.LastPriority = null;
			queue.Cancellation.Cancel();
			queue.Cancellation = new CancellationTokenSource();
			SignalIfIdle(queue);
		}

		// The actions are canceled outside the lock.
		canceled.ForEach(a => a.Cancel());
	}

	public bool IsQueueEmpty(string context)
	{
		lock (syncRoot)
		{
			// An unknown context counts as empty.
			return !contexts.TryGetValue(context, out var queue) || queue.IsIdle;
		}
	}

	public void Stop()
	{
		// Set before canceling, so no new action can be queued or started in the meantime.
		stopped = true;
		string[] names;
		lock (syncRoot)
		{
			names = contexts.Keys.ToArray();
		}

		foreach (var name in names)
		{
			CancelAll(name);
		}
	}

	public void Register(IActionQueueCallback callback)
	{
		// Callbacks have their own lock, separate from syncRoot.
		lock (callbacks)
		{
			callbacks.Add(callback);
		}
	}

	public void Unregister(IActionQueueCallback callback)
	{
		lock (callbacks)
		{
			callbacks.Remove(callback);
		}
	}

	public void WaitForPendingActions(string context)
	{
		WaitForPendingActionsAsync(context).Wait();
	}

	public Task WaitForPendingActionsAsync(string context)
	{
		lock (syncRoot)
		{
			if (!contexts.TryGetValue(context, out var queue) || queue.IsIdle)
			{
				return Task.CompletedTask;
			}

			// Continuations run asynchronously, so awaiting code does not run inside the lock when
			// SignalIfIdle completes the waiter.
			var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			queue.IdleWaiters.Add(waiter);
			return waiter.Task;
		}
	}

	public void CloseActionPool(string context)
	{
		CancelAll(context);
		lock (syncRoot)
		{
			// The context is kept while an action still runs or while it is blocked; otherwise the
			// next use creates it again.
			if (contexts.TryGetValue(context, out var queue) && queue.Running == null && queue.BlockCount == 0)
			{
				contexts.Remove(context);
			}
		}
	}

	public void BlockContext(string context, bool waitForQueueIdle = true)
	{
		IQueuedAction running;
		lock (syncRoot)
		{
			// Blocking an unknown context creates it, so actions queued later wait.
			var queue = GetOrAdd(context);
			queue.BlockCount++;
			running = queue.Running;
		}

		// Only the action already running can still go on; waiting for it leaves the context idle.
		if (waitForQueueIdle && running is IActionToken token)
		{
			token.Wait();
		}
	}

	public void UnblockContext(string context)
	{
		lock (syncRoot)
		{
			if (contexts.TryGetValue(context, out var queue) && queue.BlockCount > 0)
			{
				queue.BlockCount--;
				// StartNext starts nothing until the count reaches zero: after two blocks, the
				// first unblock leaves 1 and the context stays held.
				StartNext(queue);
			}
		}
	}

	public void UnhandledExceptionOccured(Exception e)
	{
		UnhandledException(null, e);
	}

	private IActionToken Enqueue(string context, bool priority, string callerName, Func<CancellationToken, QueuedAction> create)
	{
		// Checked outside the lock, before any context is created.
		if (stopped)
		{
			throw new InvalidOperationException("The action queue is stopped.");
		}

		lock (syncRoot)
		{
			var queue = GetOrAdd(context);
			// The action takes the context's current token, so a later CancelAll cancels it.
			var action = create(queue.Cancellation.Token);
			action.OnActionCompleted += OnActionCompleted;
			if (priority)
			{
				// With Pending [P1, A, B] and LastPriority P1, a new P2 goes after P1, giving [P1,
				// P2, A, B] with LastPriority P2; when no priority action is waiting, the new one
				// goes to the front.
				queue.LastPriority = queue.LastPriority == null ? queue.Pending.AddFirst(action) : queue.Pending.AddAfter(queue.LastPriority, action);
			}
			else
			{
				queue.Pending.AddLast(action);
			}

			this.Log().Debug($"ActionQueue: queued {(priority ? "priority " : string.Empty)}action from {callerName} in context {context}");
			StartNext(queue);
			return action;
		}
	}

	private ContextQueue GetOrAdd(string context)
	{
		if (!contexts.TryGetValue(context, out var queue))
		{
			queue = new ContextQueue();
			contexts.Add(context, queue);
		}

		return queue;
	}

	// Called under syncRoot.
	private void StartNext(ContextQueue queue)
	{
		// A running action, a block, a stop or an empty list holds the context; the context may
		// then be idle, so waiters are signaled.
		if (queue.Running != null || queue.BlockCount > 0 || stopped || queue.Pending.Count == 0)
		{
			SignalIfIdle(queue);
			return;
		}

		var next = queue.Pending.First.Value;
		// Taking the last priority node empties the priority block.
		if (queue.LastPriority == queue.Pending.First)
		{
			queue.LastPriority = null;
		}

		queue.Pending.RemoveFirst();
		queue.Running = next;
		try
		{
			next.Execute();
		}
		catch (InvalidOperationException)
		{
			// The task was canceled before it could start: go on with the next one.
			queue.Running = null;
			// Tries the following action at once, so one canceled action does not stall the
			// context.
			StartNext(queue);
		}
	}

	private void OnActionCompleted(object sender, ActionCompletedEventArgs e)
	{
		// The failure is reported before the context goes on with its next action.
		if (e.Exception != null)
		{
			// A single inner exception is passed on unwrapped; several keep the
			// AggregateException.
			UnhandledException(e.Action.Context, e.Exception.InnerExceptions.Count == 1 ? e.Exception.InnerException : e.Exception);
		}

		lock (syncRoot)
		{
			// Ignored when the context has been removed or another action is marked as running.
			if (contexts.TryGetValue(e.Action.Context, out var queue) && queue.Running == e.Action)
			{
				queue.Running = null;
				StartNext(queue);
			}
		}
	}

	private static void SignalIfIdle(ContextQueue queue)
	{
		if (queue.IsIdle)
		{
			// TrySetResult does not throw for a waiter that has already completed.
			queue.IdleWaiters.ForEach(w => w.TrySetResult(true));
			queue.IdleWaiters.Clear();
		}
	}

	private void UnhandledException(string context, Exception exception)
	{
		this.Log().Error($"ActionQueue: unhandled exception in context {context}", exception);
		IActionQueueCallback[] registered;
		lock (callbacks)
		{
			registered = callbacks.ToArray();
		}

		foreach (var callback in registered)
		{
			// Called on a copy outside the lock, so a callback may register or unregister
			// callbacks.
			callback.UnhandledException(context, exception);
		}
	}
}
