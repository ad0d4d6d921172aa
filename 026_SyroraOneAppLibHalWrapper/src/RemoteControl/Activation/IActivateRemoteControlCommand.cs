/*
 * Gives remote control activation its own type over the non-generic IStateChangingCommand, with no
 * added members.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;

public interface IActivateRemoteControlCommand : IStateChangingCommand
{
}
