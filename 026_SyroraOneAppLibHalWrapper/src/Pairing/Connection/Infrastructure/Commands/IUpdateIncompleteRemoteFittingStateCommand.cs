/*
 * Declares the command type for the incomplete remote fitting state. It is a state-changing
 * command taking UpdateIncompleteRemoteFittingStateCommandParameters and adds no members.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiValidation;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

public interface IUpdateIncompleteRemoteFittingStateCommand : IStateChangingCommand<UpdateIncompleteRemoteFittingStateCommandParameters>
{
}
