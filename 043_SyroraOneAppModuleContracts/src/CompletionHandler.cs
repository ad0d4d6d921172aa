/*
 * Holds a required async success callback and an optional failure callback.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts;

public record CompletionHandler(
	Func<Task> SuccessHandler,
	Func<Task>? FailureHandler = null
)
{
	/// <summary>
	/// The default success callback does nothing, and the failure callback stays null.
	/// </summary>
	public CompletionHandler() : this(() => Task.CompletedTask)
	{
	}
}
