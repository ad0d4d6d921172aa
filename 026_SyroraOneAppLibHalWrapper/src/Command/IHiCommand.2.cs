using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using JetBrains.Annotations;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command
{
    [MeansImplicitUse]
    public interface IHiCommand<in TParam>:IHiCommandBase
    {
        /// <summary>
        /// Takes a parameter; 'in' lets a command for a base parameter type serve as one for a
        /// derived type.
        /// </summary>
        Task ExecuteAsync( ISessionState currentSessionState, TParam parameter, CancellationToken token );
    }
}
