/*
 * Contract for a disposable queued unit of work that can run, be cancelled and report completion.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal interface IQueuedAction : IDisposable
{
	string Context { get; }
	void Execute();
	void Cancel();
	event EventHandler<ActionCompletedEventArgs> OnActionCompleted;
	Guid Id { get; }
}
