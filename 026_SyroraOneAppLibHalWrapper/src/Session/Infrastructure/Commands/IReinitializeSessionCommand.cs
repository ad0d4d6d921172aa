/*
 * Memberless IStateChangingCommand contract, typed by System.Reactive.Unit.
 */
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

public interface IReinitializeSessionCommand : IStateChangingCommand<System.Reactive.Unit>
{
}
