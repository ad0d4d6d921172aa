/*
 * Declares a command taking no input (Unit) that yields a HiData of nullable ints, one per side.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

public interface IGetRssiCommand : IHiCommand<Unit, HiData<int?>>
{
}
