/*
 * Null-tolerant helpers that run or fetch a CompletionHandler's callbacks, using an
 * already-completed task or a no-op delegate when the handler or its failure callback is null.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts;

public static class CompletionHandlerExtensions
{
	public static Task InvokeSuccessHandler(this CompletionHandler? handler)
	{
		return handler?.SuccessHandler.Invoke() ?? Task.CompletedTask;
	}

	public static Func<Task> GetSuccessHandler(this CompletionHandler? handler)
	{
		return handler?.SuccessHandler ?? (() => Task.CompletedTask);
	}

	public static Task InvokeFailureHandler(this CompletionHandler? handler)
	{
		// Either the handler or its failure callback may be null.
		return handler?.FailureHandler?.Invoke() ?? Task.CompletedTask;
	}

	public static Func<Task> GetFailureHandler(this CompletionHandler? handler)
	{
		return handler?.FailureHandler ?? (() => Task.CompletedTask);
	}
}
