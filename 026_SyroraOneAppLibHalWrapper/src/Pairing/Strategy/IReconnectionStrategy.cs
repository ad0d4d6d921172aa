/*
 * Reconnects instruments using arrays of port strings. GetCachedInstrumentsGroupAndKnownPortsAsync
 * returns a cached group together with a string[] of known ports, which is the type that
 * DetectInstrumentsAsync and SetConnectingStateAsync take.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public interface IReconnectionStrategy
{
    Task<InstrumentsGroup> DetectInstrumentsAsync(string[] knownPorts, CancellationToken cancellationToken);

    /// <summary>
    /// Takes no CancellationToken, so a caller cannot cancel it once it has started.
    /// </summary>
    Task DisconnectNotReconnectedInstrumentsAsync(
        InstrumentsGroup detectedInstrumentGroup,
        string[] bleConnectedDevicesPorts);

    Task<ReconnectionResult[]> TryReconnectAsync(
        IHearingInstrument[] instruments,
        HearingAidProtocol? protocol,
        CancellationToken cancellationToken);

    /// <summary>
    /// Without a progress argument, the state is set with ConnectingProgress.WaitingToPair.
    /// </summary>
    Task SetConnectingStateAsync(string[] knownPorts, ConnectingProgress progress = ConnectingProgress.WaitingToPair);

    Task SetReconnectedStateAsync(InstrumentsGroup instruments, CancellationToken cancellationToken);

    Task<(InstrumentsGroup, string[])> GetCachedInstrumentsGroupAndKnownPortsAsync(string[] bleConnectedDevicesPorts);
}
