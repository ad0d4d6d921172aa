/*
 * Exposes hearing-instrument pairing operations, mostly by forwarding each call to one
 * collaborator. State-changing work such as select, connect, unpair, reinitialize and
 * restore-from-cache goes through the command executor. Detection and first-time connection go to
 * the pairing strategy, cached groups come from cache storage, and BLE port queries go to the BLE
 * devices manager. The only state held here is a subject that the detect-all command receives as a
 * parameter, so groups it pushes reach subscribers of DetectedInstrumentGroupsObservable. The
 * unpair decision combines Bluetooth permission, the current session id, the cached group and the
 * currently BLE-connected ports.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

internal sealed class PairingManager(
    IHiCommandExecutor executor,
    ICacheStorage storage,
    IPairingStrategy pairingStrategy,
    ISessionStateTracker sessionStateTracker,
    IBleDevicesManager bleDevicesManager,
    IBluetoothPermissionSource bluetoothPermissionSource,
    IAppLogger<PairingManager> logger) : IPairingManager
{
    /// <summary>
    /// Created once per manager and never completed in this class; values reach it only through the
    /// DetectAllCommandParameters built in DetectAllHearingInstrumentsAsync.
    /// </summary>
    private readonly ISubject<IEnumerable<InstrumentsGroup>> _detectedInstrumentSubject = new Subject<IEnumerable<InstrumentsGroup>>();

    public IObservable<IEnumerable<InstrumentsGroup>> DetectedInstrumentGroupsObservable => _detectedInstrumentSubject;

    public Task SelectHearingInstrumentsAsync(InstrumentsGroup instrumentsGroup)
    {
        return executor.ExecuteStateChangingCommand<ISelectCommand, InstrumentsGroup>(instrumentsGroup);
    }

    public async Task<InstrumentsGroup> DetectHearingInstrumentsAsync(CancellationToken cancellationToken)
    {
        return await pairingStrategy.DetectInstrumentsAsync(cancellationToken);
    }

    public async Task<IEnumerable<InstrumentsGroup>> DetectAllHearingInstrumentsAsync(CancellationToken cancellationToken)
    {
        var commandParameters = new DetectAllCommandParameters(_detectedInstrumentSubject);
        // When the command yields no result, GetResultOrDefault substitutes an empty sequence, so
        // callers get an empty enumeration instead of a failed result.
        var commandResult = await executor.ExecuteAsync<IDetectAllCommand, DetectAllCommandParameters, IEnumerable<InstrumentsGroup>>(commandParameters, cancellationToken);

        return commandResult.GetResultOrDefault(Enumerable.Empty<InstrumentsGroup>());
    }

    public async Task ConnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken)
    {
        await pairingStrategy.ConnectHearingInstrumentsAsync(detectedInstruments, cancellationToken);
    }

    public async Task ReconnectHearingInstrumentsAsync(InstrumentsGroup detectedInstruments, CancellationToken cancellationToken)
    {
        // An already-cancelled token returns before the session state is read or a command is
        // queued, so the caller sees normal completion rather than an OperationCanceledException.
        if (cancellationToken.IsCancellationRequested)
            return;

        // Filters the detected group through the current session state, so only instruments that
        // state reports as connectable are handed to the connect command.
        var connectableInstruments = sessionStateTracker.CurrentState.GetConnectableInstruments(detectedInstruments);
        await executor.ExecuteStateChangingCommand<IConnectCommand, ConnectCommandParameters>(
            new ConnectCommandParameters(connectableInstruments), cancellationToken);
    }

    public Task SubscribeToBleEvents()
    {
        return bleDevicesManager.SubscribeToBleEvents();
    }

    /// <inheritdoc />
    public Task<string[]> GetBleConnectedPorts()
    {
        return bleDevicesManager.GetBleConnectedPortsAsync();
    }

    public async Task<bool> UnpairHearingInstrumentsAsync()
    {
        var result = await executor.ExecuteStateChangingCommand<IUnpairCommand>();
        // Any result type other than Success maps to false, so the caller gets no detail about why
        // unpairing did not succeed.
        return result.ResultType == ResultType.Success;
    }

    public Task ReinitializeSessionAsync()
    {
        // The reinitialize command is run through the executor overload that takes a parameter,
        // with Unit.Default passed as an empty value.
        return executor.ExecuteStateChangingCommand<Session.Infrastructure.Commands.IReinitializeSessionCommand, System.Reactive.Unit>(System.Reactive.Unit.Default);
    }

    public Task<InstrumentsGroup> LoadSessionFromCacheAsync()
    {
        return storage.RetrieveInstrumentGroupCacheAsync();
    }

    public Task RestoreHearingInstrumentsFromCacheAsync(InstrumentsGroup instrumentsGroup)
    {
        return executor.ExecuteStateChangingCommand<IRestoreHearingInstrumentsFromCacheCommand, InstrumentsGroup>(
            instrumentsGroup);
    }

    public async Task<bool> ShouldUnpairHearingAidsAsync()
    {
        logger.Debug("Checking if hearing aids should be unpaired.", nameof(ShouldUnpairHearingAidsAsync));

        var btPermissionGranted = await bluetoothPermissionSource.IsBluetoothPermissionGranted();
        // Returns false early when permission is explicitly denied (HasValue and false) or the
        // session has no id; a null permission result does not stop here and goes on to the cache
        // check.
        if ((btPermissionGranted.HasValue && !btPermissionGranted.Value) || string.IsNullOrEmpty(sessionStateTracker.CurrentState.SessionId))
        {
            logger.Debug("BT Permissions not granted", nameof(ShouldUnpairHearingAidsAsync));
            return false;
        }

        logger.Debug("Checking bonded against cached devices", nameof(ShouldUnpairHearingAidsAsync));
        var connectedDevicesIsCached = await AnyBleConnectedDevicesMatchCached();

        // Requires permission to be known and true, so a null permission result still yields false
        // after the cache check. Example: permission true and no BLE-connected device matching the
        // cache gives true; permission null gives false whatever the match result is.
        return btPermissionGranted is true && connectedDevicesIsCached is false;
    }

    public async Task<bool> AnyBleConnectedDevicesMatchCached()
    {
        var cachedDevices = await LoadSessionFromCacheAsync();
        // With no instruments in the cache nothing can match, so this returns false without
        // querying BLE ports; ShouldUnpairHearingAidsAsync then answers true if permission is
        // granted.
        if (cachedDevices.HasAnyHi is false)
            return false;

        var connectedSerDevicesByPort = await GetBleConnectedPorts();

        return pairingStrategy.IsAnyBleConnectedDevicesCached(cachedDevices, connectedSerDevicesByPort);
    }
}
