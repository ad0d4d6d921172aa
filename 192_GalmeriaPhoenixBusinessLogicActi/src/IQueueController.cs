/*
 * Lets queued work check whether the queue is stopped or cancelled, and report unhandled
 * exceptions.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal interface IQueueController
{
	bool IsQueueStopped { get; }
	bool IsCancellationRequested { get; }
	void UnhandledExceptionOccured(Exception e);
}
