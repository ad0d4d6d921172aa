/*
 * Marks commands that take no parameter and return nothing, using Unit for both.
 */
using JetBrains.Annotations;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command
{
    [MeansImplicitUse]
    public interface IHiCommand:IHiCommand<System.Reactive.Unit, System.Reactive.Unit>
    {
    }
}
