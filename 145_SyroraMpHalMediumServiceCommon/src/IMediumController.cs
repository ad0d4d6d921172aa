/*
 * Declares the disposable controller for a programming medium, with lifecycle members to
 * initialize, reinitialize and close it. It also covers per-port connection, bonding, data
 * exchange and GATT queries, scanning through a callback, and BLE reconnection control. Almost
 * every operation names its target by a port string, and results mostly come back as
 * MediumResponse types.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentCore;

namespace Syrora.MpHal.MediumService.Common;

public interface IMediumController : IDisposable
{
    /// <summary>
    /// Both notification sinks are nullable and settable after construction; null is a legal value.
    /// </summary>
    IGattMediumNotify? GattNotify { get; set; }

    IRemoteMediumNotify? RemoteMediumNotify { get; set; }

    string ConnectionId { get; set; }

    bool SupportsHighSpeed { get; }

    IReadOnlyDictionary<string, MediumProperty> MediumProperties { get; }

    Task<bool> GetIsOpenAsync();
    
    Task<bool> IsConnectedAsync(string port);

    Task ReinitializeAsync(MediumConnection mediumConnectionString);

    Task InitializeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties, CancellationToken cancellationToken = default);

    Task SetControllerStateAsync(string port, ControllerState controllerState);

    Task CloseAsync();

    Task UpdateBondingAsync(string port, BondingOption bondingOption);

    void UpdateMediumProperties(params MediumProperty[] properties);

    void CheckMediumVersion();

    Task<bool> ConnectAsync(string port, ConnectOptions? connectOptions = null);

    Task<bool> DisconnectAsync(string port);

    Task<MediumResponse> ReadDetectionInfoAsync(string port, byte[]? payload = null);

    Task<MediumResponse> ReadIdentificationAsync(string port, int readSize);

    Task<IReadOnlyDictionary<string, string>> ReadGattCharacteristicsAsync(string port);

    Task<MediumResponse> SendReceiveAsync(string port, byte[] writeData, int readSize);

    /// <summary>
    /// Every parameter after the callback is optional: the default scan mode, no cancellation token
    /// and no known BLE ports.
    /// </summary>
    Task StartScanningAsync(IPortEnumerationCallback callback, InstrumentScanMode scanMode = InstrumentScanMode.Default, CancellationToken token = default, string[]? knownBlePorts = null);
    /// <summary>
    /// Synchronous, and takes neither a callback nor a token.
    /// </summary>
    void StopScanning();

    void BindSideToPort(string connectionId, string port, InstrumentSide side);

    void SetApplicationId(int appId);

    Task<GattServicesMediumResponse> GetGattServiceUidsAsync(string port);

    Task<bool> IsInstrumentBondedAsync(string port);

    Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync();

    /// <summary>
    /// Returns one strategy with no port argument, unlike the per-port container lookup.
    /// </summary>
    BleReconnectionStrategy GetSupportedBleReconnectionStrategy();

    /// <summary>
    /// start reconnection ble instruments based on the given mediums.
    /// </summary>
    void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy);

    /// <summary>
    /// Takes a port array like StartBleReconnection, but no strategy.
    /// </summary>
    void StopBleReconnection(string[] ports);

}
