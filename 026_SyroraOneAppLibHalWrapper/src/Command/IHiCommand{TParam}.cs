/*
 * Narrows the two-type command interface to commands that take a TParam and return only
 * System.Reactive Unit.
 */
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using JetBrains.Annotations;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command
{
    [MeansImplicitUse]
    public interface IHiCommand<in TParam>:IHiCommand<TParam, System.Reactive.Unit>
    {
    }
}
