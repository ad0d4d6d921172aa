/*
 * iOS first-time pairing. Detection sends a direct-detect command over every currently
 * BLE-connected port and lets the detection monitor choose a complete pair from the groups found.
 * Connecting runs three steps in order: it marks the detected ports as connecting, it sends the
 * connect command for the selected instruments that are not yet connected, and it subscribes to
 * BLE events.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public sealed partial class IosPairingStrategy : PairingStrategyBase
{
    private readonly IHiCommandExecutor _executor;
    private readonly IDetectionMonitor _detectionMonitor;
    private readonly IHearingInstrumentsStateTracker _mfiStateTracker;

    public IosPairingStrategy(
        IHiCommandExecutor executor,
        ISessionStateTracker sessionStateTracker,
        IDetectionMonitor detectionMonitor,
        IHearingInstrumentsStateTracker mfiStateTracker,
        IBleDevicesManager bleDevicesManager
    ) : base(sessionStateTracker, executor, bleDevicesManager)
    {
        _executor = executor;
        _detectionMonitor = detectionMonitor;
        _mfiStateTracker = mfiStateTracker;
    }

    /// <summary>
    /// No cached session is consulted; every BLE-connected port is a candidate.
    /// </summary>
    public override async Task<InstrumentsGroup?> DetectInstrumentsAsync(CancellationToken cancellationToken)
    {
        var knownPorts = await GetBleConnectedPorts();
        var detectedInstrumentGroups = await DetectAsync(knownPorts, cancellationToken);
        if (detectedInstrumentGroups is not null)
        {
            return _detectionMonitor.FindCompletePair(detectedInstrumentGroups);
        }

        return null;
    }

    private async Task<IEnumerable<InstrumentsGroup>?> DetectAsync(string[] knownPorts, CancellationToken cancellationToken)
    {
        var directDetectCommandParameters = new DirectDetectCommandParameters(knownPorts);
        var result = await _executor.ExecuteAsync<IDirectDetectCommand, DirectDetectCommandParameters, IEnumerable<InstrumentsGroup>>(directDetectCommandParameters, cancellationToken);

        // Any result type other than Success collapses to null, so callers cannot tell a failure
        // apart from an empty detection.
        return result.ResultType == ResultType.Success ? result.Result : null;
    }

    public override async Task ConnectHearingInstrumentsAsync(
        InstrumentsGroup detectedInstruments,
        CancellationToken cancellationToken
    )
    {
        // Cancellation is checked only here. The connecting-state step that follows always runs
        // with CancellationToken.None.
        if (cancellationToken.IsCancellationRequested)
        {
            return;
        }

        // This order is required because Connect reads the session state at call time, after the
        // connecting state has been applied.
        await SetConnectingState(detectedInstruments.GetHiPorts());
        await Connect(cancellationToken);
        await SubscribeToBleEvents();
    }
}
