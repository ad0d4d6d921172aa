using System;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

/// <summary>
/// Raised by a queued action when its task has ended; Exception is set only when the task faulted.
/// </summary>
internal sealed class ActionCompletedEventArgs : EventArgs
{
	public ActionCompletedEventArgs(IQueuedAction action, AggregateException exception)
	{
		Action = action;
		Exception = exception;
	}

	public IQueuedAction Action { get; }

	public AggregateException Exception { get; }
}
