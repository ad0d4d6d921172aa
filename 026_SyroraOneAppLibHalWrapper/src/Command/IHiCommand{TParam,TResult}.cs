/*
 * Runs a command against the current session state and a parameter, yielding a typed result.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

public interface IHiCommand<in TParam, TResult> : IHiCommandBase
{
    Task<TResult> ExecuteAsync(ISessionState currentSessionState, TParam param, CancellationToken token);
}
