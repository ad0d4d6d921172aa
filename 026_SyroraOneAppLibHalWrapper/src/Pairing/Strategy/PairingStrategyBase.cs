/*
 * Shared base for pairing strategies. Subclasses decide how instruments are detected, and this
 * base supplies the connect steps they chain together. The connecting-state and connect commands
 * both go through the command executor as state-changing commands. The connect targets come from
 * the session state tracker at call time, not from any argument. BLE port lookups and event
 * subscription are delegated to the BLE devices manager.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public interface IPairingStrategy
{
    Task<InstrumentsGroup?> DetectInstrumentsAsync(CancellationToken cancellationToken);
    Task ConnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken);

    /// <summary>
    /// The interface allows a null cache; the base implementation returns false in that case.
    /// </summary>
    bool IsAnyBleConnectedDevicesCached(InstrumentsGroup? cachedDevices, string[] bleConnectedDevices);
}

public abstract class PairingStrategyBase(
    ISessionStateTracker sessionStateTracker,
    IHiCommandExecutor executor,
    IBleDevicesManager bleDevicesManager
) : IPairingStrategy
{
    private readonly ISessionStateTracker _sessionStateTracker = sessionStateTracker;
    private readonly IHiCommandExecutor _executor = executor;
    private readonly IBleDevicesManager _bleDevicesManager = bleDevicesManager;

    public abstract Task<InstrumentsGroup?> DetectInstrumentsAsync(CancellationToken cancellationToken);

    public abstract Task ConnectHearingInstrumentsAsync(
        InstrumentsGroup detectedInstruments,
        CancellationToken cancellationToken
    );

    /// <summary>
    /// Only selected instruments whose side is not reported as connected are included, so an
    /// already-connected side is never reconnected.
    /// </summary>
    protected Task Connect(CancellationToken cancellationToken)
    {
        var instrumentsToConnect = GetInstrumentsAvailableToConnect();

        var parameters = new ConnectCommandParameters(instrumentsToConnect);
        return _executor.ExecuteStateChangingCommand<IConnectCommand, ConnectCommandParameters>(parameters, cancellationToken);
    }

    protected Task SetConnectingState(string[] knownPorts)
    {
        var parameters = new ConnectingStateCommandParameters(
            knownPorts,
            ConnectingProgress.ConnectingLeftAndRight
        );
        // CancellationToken.None means the caller cannot cancel the connecting-state change.
        return _executor.ExecuteStateChangingCommand<IConnectingStateCommand, ConnectingStateCommandParameters>(parameters, CancellationToken.None);
    }

    protected Task SubscribeToBleEvents()
    {
        // A null argument is passed to the BLE devices manager.
        return _bleDevicesManager.SubscribeToBleEvents(null);
    }

    /// <summary>
    /// Returns true when at least one cached hearing-instrument port appears in the BLE list. For
    /// example, cached [L,R] and BLE [R] give true.
    /// </summary>
    public virtual bool IsAnyBleConnectedDevicesCached(
        InstrumentsGroup cachedDevices,
        string[] bleConnectedDevices
    ) => cachedDevices is not null && cachedDevices.GetHiPorts().Intersect(bleConnectedDevices).Any();

    protected Task<string[]> GetBleConnectedPorts()
    {
        return _bleDevicesManager.GetBleConnectedPortsAsync();
    }

    private IEnumerable<IHearingInstrument> GetInstrumentsAvailableToConnect()
    {
        // For example, selected left and right with only the left connected yield [right]. With
        // nothing selected, the list is empty and the connect command is still sent.
        var instrumentsAvailableToConnect = new List<IHearingInstrument>();
        var currentState = _sessionStateTracker.CurrentState;

        // If the left instrument is not connected, it can be connected
        if (currentState.SelectedHearingInstruments.Left is { } left &&
            currentState.LeftConnectionStatus is not ConnectedStatus)
        {
            instrumentsAvailableToConnect.Add(left);
        }

        // If the right instrument is not connected, it can be connected
        if (currentState.SelectedHearingInstruments.Right is { } right &&
            currentState.RightConnectionStatus is not ConnectedStatus)
        {
            instrumentsAvailableToConnect.Add(right);
        }

        return instrumentsAvailableToConnect;
    }
}
