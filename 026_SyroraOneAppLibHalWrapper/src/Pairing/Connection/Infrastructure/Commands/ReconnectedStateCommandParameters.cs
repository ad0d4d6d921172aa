/*
 * Immutable parameter record holding the instrument group a command should connect.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

public sealed record ReconnectedStateCommandParameters(InstrumentsGroup InstrumentsToConnect);
