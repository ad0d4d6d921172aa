using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using JetBrains.Annotations;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command
{
    /// <summary>
    /// Unlike IHiCommand, the task yields the session state as it stands after the command ran, not
    /// just completion.
    /// </summary>
    [MeansImplicitUse]
    public interface IStateChangingCommand: IHiCommandBase
    {
        /// <summary>
        /// Executes the command asynchronously.
        /// </summary>
        /// <param name="previousSessionState">Current session state before the command has been executed.</param>
        /// <param name="token">Cancellation token which should be observed.</param>
        /// <returns>Updated session state after the command has been executed.</returns>
        Task<ISessionState> ExecuteAsync( ISessionState previousSessionState, CancellationToken token );
    }
}
