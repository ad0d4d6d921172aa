/*
 * Declares the medium service contract. Almost every operation takes a connectionId that selects a
 * medium connection, and per-device calls also take a port. The contract covers detection, port
 * scanning, opening and closing, connection, data exchange, bonding and BLE reconnection. GATT
 * access, GATT service reads and remote-medium errors are exposed as sub-interfaces.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Contract specifying the operations of the medium service.
    /// </summary>
    public interface IMediumService : IDisposable
    {
        IGattMedium Gatt { get; }

        IRemoteMedium RemoteMedium { get; }

        IGattServiceUtility GattServiceUtility { get; }

        Task DetectMediumsAsync(string connectionId, IMediumDetectionCallbackHandler mediumDetectionCallbackHandler,
            ScanMethod scanMethod, params string[] mediums);

        Task AbortDetectionAsync(string connectionId);

        /// <summary>
        /// The scan mode defaults to DiscoverInstruments, the token defaults to none so
        /// cancellation is opt-in, and knownBlePorts defaults to null.
        /// </summary>
        Task StartPortScanningAsync(string connectionId, IPortEnumerationCallback callback,
            InstrumentScanMode scanMode = InstrumentScanMode.DiscoverInstruments,
            CancellationToken token = default, string[]? knownBlePorts = null);

        Task StopPortScanningAsync(string connectionId);

        /// <summary>
        /// When the caller omits applicationId, it is -1, and the cancellation token is again
        /// optional.
        /// </summary>
        Task<MediumConnectionResponse> OpenAsync(string connectionId, string mediumConnectionString,
            int applicationId = -1, CancellationToken cancellationToken = default);

        Task ReinitializeAsync(string connectionId, string mediumConnectionString);

        Task CloseAsync(string connectionId);

        Task<bool> IsOpenAsync(string connectionId);

        /// <summary>
        /// connectOptions may be omitted, in which case null is passed.
        /// </summary>
        Task<bool> ConnectAsync(string connectionId, string port, ConnectOptions? connectOptions = null);

        Task<bool> DisconnectAsync(string connectionId, string port);

        Task<bool> IsConnectedAsync(string connectionId, string port);

        Task UpdateBondingAsync(string connectionId, string port, BondingOption bondingOption);

        Task<MediumResponse> ReadIdentificationAsync(string connectionId, string port, int readSize);

        /// <summary>
        /// The payload is optional and defaults to null.
        /// </summary>
        Task<MediumResponse> ReadHiidAsync(string connectionId, string port, byte[]? payload = null);

        /// <summary>
        /// Because the parameter is params, callers can list property names directly, and the
        /// result is a read-only map keyed by those names.
        /// </summary>
        Task<IReadOnlyDictionary<string, MediumProperty>> GetMediumPropertiesAsync(string connectionId,
            params string[] propertyNames);

        /// <summary>
        /// Takes an asynchronous action and returns a Task of the same result type T that the
        /// action produces.
        /// </summary>
        Task<T> WithDetectPropertiesAsync<T>(string connectionId, Func<Task<T>> asyncAction);

        Task<MediumResponse> SendReceiveAsync(string connectionId, string port, byte[] writeData, int readSize);

        /// <summary>
        /// Unlike most members, this one takes no connectionId, only a handler and the connection
        /// string of the medium to upgrade.
        /// </summary>
        Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler,
            string mediumConnectionString);

        /// <summary>
        /// Monitoring is synchronous, and the handler is given only when monitoring starts;
        /// stopping is keyed by connectionId alone.
        /// </summary>
        void StartMonitoringAvailableMediums(string connectionId,
            IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler);

        void StopMonitoringAvailableMediums(string connectionId);

        void BindSideToPort(string connectionId, string port, InstrumentSide side);

        Task<bool> IsInstrumentBondedAsync(string connectionId, string port);

        Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string connectionId);

        BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string connectionId);

        /// <summary>
        /// The ports array lets one call start reconnection for several devices, and
        /// StopBleReconnection takes the same kind of array.
        /// </summary>
        void StartBleReconnection(string connectionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy);

        void StopBleReconnection(string connectionId, string[] ports);
    }
}
