/*
 * Starts and stops BLE reconnection for cached hearing instruments through the connection manager,
 * and reports which bonded ports are connected. SubscribeToBleEvents loads the cached instrument
 * group, filters it by port and hands it to SubscribeToReconnection. That method picks the
 * Explicit or Implicit strategy and then calls StartBleReconnection once, for all chosen ports
 * together. The choice reads and may rewrite the strategy kept in the reconnection strategy
 * storage, so IsUsingImplicitStrategy reflects earlier subscriptions. Each call uses the session
 * id that the session state tracker holds at the moment of the call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

public sealed class BleDevicesManager : IBleDevicesManager
{
    private readonly IBleReconnectionStrategyStorage _bleStrategyStorage;
    private readonly IHIConnectionManager _connectionManager;
    private readonly IAppLogger<BleDevicesManager> _logger;
    private readonly ICacheStorage _cacheStorage;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IBluetoothPermissionSource _bluetoothPermissionSource;

    public BleDevicesManager(
        IBleReconnectionStrategyStorage bleStrategyStorage,
        IHIConnectionManager connectionManager,
        IAppLogger<BleDevicesManager> logger,
        ICacheStorage cacheStorage,
        ISessionStateTracker sessionStateTracker,
        IBluetoothPermissionSource bluetoothPermissionSource)
    {
        _bleStrategyStorage = bleStrategyStorage;
        _connectionManager = connectionManager;
        _logger = logger;
        _cacheStorage = cacheStorage;
        _sessionStateTracker = sessionStateTracker;
        _bluetoothPermissionSource = bluetoothPermissionSource;
    }

    public async Task SubscribeToBleEvents(string[]? ports = null)
    {
        _logger.Information("subscribing to BLE events");

        var hearingInstrumentsGroup = await _cacheStorage.RetrieveInstrumentGroupCacheAsync();

        // With no port filter every cached instrument is used. Otherwise only instruments whose
        // Port is in ports are kept, so ports ["L"] on a group holding "L" and "R" keeps just "L".
        var instruments = ports.IsNullOrEmpty()
            ? hearingInstrumentsGroup.GetHearingInstruments().ToArray()
            : hearingInstrumentsGroup.GetHearingInstruments().Where(hi => ports.Contains(hi.Port)).ToArray();

        // If no instrument matches, no reconnection is started and the strategy storage is left
        // untouched.
        if (instruments.Length > 0)
        {
            SubscribeToReconnection(instruments, _sessionStateTracker.CurrentState.SessionId);
        }
    }

    public void UnsubscribeFromBleEvents(string port)
    {
        // Only this one port is named in the stop request, so other ports started in the same
        // subscription are not included.
        _connectionManager.StopBleReconnection(_sessionStateTracker.CurrentState.SessionId, [port]);
    }

    public async Task<string[]> GetBleConnectedPortsAsync()
    {
        // Returns an empty array when the permission check yields null or false, or when the
        // session id is blank. GetMediumBondedDevicesAsync is therefore reached only with a
        // granted permission and a non-blank session.
        if (await _bluetoothPermissionSource.IsBluetoothPermissionGranted() is not { } isPermissionGranted ||
            !isPermissionGranted ||
            string.IsNullOrWhiteSpace(_sessionStateTracker.CurrentState.SessionId))
        {
            return [];
        }

        var bondedDevicesInfo = await _connectionManager.GetMediumBondedDevicesAsync(_sessionStateTracker.CurrentState.SessionId);
        return bondedDevicesInfo.Select(x => x.Port).ToArray();
    }

    private void SubscribeToReconnection(IEnumerable<IHearingInstrument> hearingInstruments, string sessionId)
    {
        // An Explicit answer from the connection manager decides at once. A null or any other
        // answer falls through to the per-instrument check below.
        if ((_connectionManager.GetSupportedBleReconnectionStrategy(sessionId) is { } supportStrategy && supportStrategy is BleReconnectionStrategy.Explicit))
        {
            SubscribeUsingExplicitStrategy(hearingInstruments.Select(x => x.Port).ToArray(), sessionId);
        }
        else
        {
            _logger.Information("Device supports Implicit reconnection flows, setting up implicit if HIs support it");
            var hearingInstrumentsArray = hearingInstruments.ToArray();
            // Implicit is chosen for all ports if at least one instrument resolves to Implicit.
            // GetInstrumentBleReconnectionStrategy writes to storage as the grouping evaluates
            // each instrument. Once one instrument stores Implicit, later instruments in the same
            // pass also resolve to Implicit without their own data being read.
            var instrumentSupportImplicitReconnection = hearingInstrumentsArray
                .GroupBy(GetInstrumentBleReconnectionStrategy)
                .FirstOrDefault(x => x.Key == BleReconnectionStrategy.Implicit) is not null;
            var portsArray = hearingInstrumentsArray.Select(x => x.Port).ToArray();

            if (instrumentSupportImplicitReconnection)
            {
                SubscribeUsingImplicitStrategy(portsArray, sessionId);
            }
            else
            {
                SubscribeUsingExplicitStrategy(portsArray, sessionId);
            }
        }
    }

    private void SubscribeUsingImplicitStrategy(string[] ports, string sessionId)
    {
        _logger.Information(
            "Setting up Implicit reconnection for {ports}, {count}",
            string.Join(',', ports),
            ports.Length);

        _connectionManager.StartBleReconnection(sessionId, ports, BleReconnectionStrategy.Implicit);
    }

    private void SubscribeUsingExplicitStrategy(string[] ports, string sessionId)
    {
        _logger.Information("Device does not support implicit reconnection flows, setting up explicit");
        _connectionManager.StartBleReconnection(sessionId, ports, BleReconnectionStrategy.Explicit);
    }

    private BleReconnectionStrategy GetInstrumentBleReconnectionStrategy(IHearingInstrument hearingInstrument)
    {
        // Only a stored Undefined or Explicit is checked against the instrument; a stored Implicit
        // is returned as is.
        var result = GetBleReconnectionStrategy();
        if (result == BleReconnectionStrategy.Undefined || result == BleReconnectionStrategy.Explicit)
        {
            var instrumentStrategy = _bleStrategyStorage.GetInstrumentBleReconnectionStrategy(hearingInstrument);
            // When the instrument's value differs from the stored one, it replaces and persists
            // it. For example, stored Undefined with no strategy in the instrument data gives
            // Explicit, which is then saved.
            if (instrumentStrategy != result)
            {
                result = instrumentStrategy;
                _bleStrategyStorage.SetStrategy(result);
            }
        }

        _logger.Debug("InstrumentBleReconnectionStrategy details: {strategy}", result);

        return result;
    }

    public bool? IsUsingImplicitStrategy()
    {
        // Maps the persisted strategy to true for Implicit, false for Explicit, and null for
        // Undefined or any other value.
        return GetBleReconnectionStrategy() switch
        {
            BleReconnectionStrategy.Implicit => true,
            BleReconnectionStrategy.Explicit => false,
            _ => null,
        };
    }

    private BleReconnectionStrategy GetBleReconnectionStrategy()
    {
        return _bleStrategyStorage.GetStrategy();
    }
}
