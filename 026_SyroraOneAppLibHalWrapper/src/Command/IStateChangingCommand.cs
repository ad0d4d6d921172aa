/*
 * Parameterless state-changing command: the parameter type is fixed to System.Reactive.Unit, so
 * callers pass Unit.Default.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using JetBrains.Annotations;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command
{
    [MeansImplicitUse]
    public interface IStateChangingCommand: IStateChangingCommand<System.Reactive.Unit>
    {
    }
}
