/*
 * Extends a function token with the task that produces its result.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal interface IAsyncFunctionResult<TResult> : IFunctionToken<TResult>
{
	Task<TResult> ResultTask { get; }
}
