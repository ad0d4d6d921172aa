using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

/// <summary>
/// Generic parameterized command that results in new session state.
/// Such command cannot be executed in parallel with other commands that also changes state
///
/// Use this command ONLY if it is really needed, otherwise use IHiCommand
///
/// Every command in OneApp should change the state of the HAL session:
/// either by actively influencing it, or by at least passively retrieving the new state to apply to OneApp.
/// OneApp builds its state as a linear history of state objects.
/// Therefore, commands that influence state concurrently would otherwise produce a conflict in OneApp state history.
/// Such a conflict is, by design, impossible to resolve in OneApp, and this is exactly the reason for this command type.
///
/// All of this applies to all OneApp commands in general.
/// However, the native code in HAL does not treat all commands that way.
/// Therefore this command is a workaround for that.
/// The reason that this works is that native HAL commands do not use the OneApp state for any decision-making logic.
/// An alternative solution would be to implement this scenario as IHiCommand, but instead of using state retrieved from
/// the executionContext, read it directly from the ISessionStateTracker. Implementation of state changing command makes
/// the scenario explicit and easy to override.
/// </summary>
/// <typeparam name="TParam">Type of parameter.</typeparam>
public interface IStateChangingCommand<in TParam> : IHiCommandBase
{
    // CancellationToken param must be mandatory, otherwise the signature is already implemented from IHiCommand
    Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, TParam parameter, CancellationToken token);
}
