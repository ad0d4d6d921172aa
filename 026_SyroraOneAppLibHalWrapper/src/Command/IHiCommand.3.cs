using JetBrains.Annotations;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command
{
    [MeansImplicitUse]
    public interface IHiCommand:IHiCommandBase
    {
        /// <summary>
        /// Runs against the current session state; the token can cancel it.
        /// </summary>
        Task ExecuteAsync( ISessionState currentSessionState, CancellationToken token );
    }
}
