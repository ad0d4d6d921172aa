/*
 * Android pairing flow built on the shared strategy base. Detection runs the detect command
 * through the command executor. Connection sets the connecting state for the group's ports, then
 * bonds, connects and subscribes to BLE events, in that order. Bonding chooses between a
 * coordinated-set bond and a plain bond. The coordinated set is used only when the first detected
 * instrument reports support and the Android medium reports LE Audio support.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

internal sealed class AndroidPairingStrategy : PairingStrategyBase
{
    private readonly IBluetoothStateTracker _bluetoothStateTracker;
    private readonly IMediumProvider _mediumProvider;
    private readonly IHiCommandExecutor _executor;
    private const string MediumName = "Android";

    public AndroidPairingStrategy(IHiCommandExecutor executor, ISessionStateTracker sessionStateTracker, IBluetoothStateTracker bluetoothStateTracker, IBleDevicesManager bleDevicesManager, IMediumProvider mediumProvider) : base(sessionStateTracker, executor, bleDevicesManager)
    {
        _bluetoothStateTracker = bluetoothStateTracker;
        _mediumProvider = mediumProvider;
        _executor = executor;
    }

    public override async Task<InstrumentsGroup?> DetectInstrumentsAsync(CancellationToken cancellationToken)
    {
        var detectResult = await _executor.ExecuteAsync<IDetectCommand, System.Reactive.Unit, InstrumentsGroup>(System.Reactive.Unit.Default, cancellationToken);

        // Any result type other than Success yields null rather than a partial group.
        return detectResult.ResultType == ResultType.Success ? detectResult.Result : null;
    }

    public override async Task ConnectHearingInstrumentsAsync(InstrumentsGroup? detectedInstruments, CancellationToken cancellationToken)
    {
        // A token that is already cancelled returns before the connecting state is set. Later
        // cancellation is passed only to the bond and connect steps.
        if (cancellationToken.IsCancellationRequested) return;

        await SetConnectingState(detectedInstruments!.GetHiPorts());

        await BondInstrumentsAsync(detectedInstruments, cancellationToken);
        await Connect(cancellationToken);
        await SubscribeToBleEvents();
    }

    private async Task BondInstrumentsAsync(InstrumentsGroup? detectedInstruments, CancellationToken cancellationToken)
    {
        var hisSupportCoordinatedSet = HisSupportCoordinatedSet(detectedInstruments);
        if (hisSupportCoordinatedSet)
        {
            // The medium is queried only when the instruments claim support, and a null medium
            // event counts as no LE Audio support.
            var mediumEvent = await _mediumProvider.DetectMediumAsync(MediumName, cancellationToken);
            hisSupportCoordinatedSet = mediumEvent?.MediumSupportsLeAudio() == true;
        }

        if (hisSupportCoordinatedSet)
        {
            await _executor.ExecuteAsync<IBondCoordinatedSetCommand>(cancellationToken);
        }
        else
        {
            await _executor.ExecuteAsync<IBondCommand>(cancellationToken);
        }
    }

    private static bool HisSupportCoordinatedSet(InstrumentsGroup? detectedInstruments)
    {
        // Starts as "false", so a null group gives false. Only the first instrument is read: a raw
        // value of "True" or "true" parses to true through bool.TryParse, and any other or
        // unparsable value gives false.
        object? result = "false";
        detectedInstruments?.GetHearingInstruments().FirstOrDefault()?.RawHiData.TryGetValue("HAL.BleCoordinatedSetSupported", out result);
        return bool.TryParse(result?.ToString(), out var boolResult) && boolResult;
    }
}
