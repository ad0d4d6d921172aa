/*
 * Contract for detecting instruments, connecting to them and managing Bluetooth bonding within
 * named sessions. Every method takes a session id, and most also take a port string that names one
 * instrument in that session. Besides the task results, the events report detection, connection,
 * communication, program and BLE changes, with argument types that carry the session id and, for
 * connection events, the port. Detect commands pass from CreateDetectCommandBuilderAsync through
 * Build to ExecuteDetectCommandAsync, one DetectCommand per call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager
{
    public interface IHIConnectionManager
    {
        /// <summary>
        /// InstrumentDetected hands over a DetectedInstrumentBase; handlers type-test it for
        /// DetectedInstrument, DetectedPartialInstrument or DetectedFusionJump3Instrument to reach
        /// the detail fields.
        /// </summary>
        event EventHandler<InstrumentDetectedEventArgs> InstrumentDetected;
        event EventHandler<InstrumentDetectErrorEventArgs> DetectError;
        event EventHandler<DetectStateChangedEventArgs> DetectStateChanged;
        event EventHandler<CommunicationStatesChangedEventArgs> CommunicationStateChanged;
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
        event EventHandler<CommunicationErrorEventArgs> CommunicationError;
        event EventHandler<ProgramChangedEventArgs> ProgramChanged;

        event EventHandler<BleConnectionStateChangedEventArgs> BleConnectionStateChanged;
        event EventHandler<BleBondingStateChangedEventArgs> BleBondingStateChanged;

		/// <summary>
		/// Default arguments are bound at each call site from this declaration when a call goes
		/// through the interface, so changing them here changes callers, and an implementation's
		/// own defaults are then ignored.
		/// </summary>
		Task DetectAsync(string sessionId, InstrumentScanMode scanMode = InstrumentScanMode.DiscoverInstruments, CancellationToken cancellationToken = default);
		Task DetectAsync(string sessionId, string[] knownBlePorts, InstrumentScanMode scanMode = InstrumentScanMode.DiscoverInstruments, CancellationToken cancellationToken= default);

        Task PlaySideRecognitionBeepsAsync(String sessionId, String port, int volume);
        void CreateSession(string sessionId, SessionInfo sessionInfo);
        Task CloseSessionAsync(String sessionId);
        Task AssignMediumAsync(string sessionId, string connectionString, CancellationToken cancellationToken= default);
        /// <summary>
        /// The default ConnectionOption.Exclusive has value 0, the same as Maintenance.
        /// </summary>
        Task ConnectAsync(String sessionId, String port, String serialNumber, ConnectionOption connectionOption = ConnectionOption.Exclusive);
        Task ReconnectAsync(string sessionId, string port, ReconnectType reconnectType);
        Task CloseAsync(String sessionId, String port);
        Task DisconnectAsync(String sessionId, String port, DisconnectOption disconnectOption = DisconnectOption.Default);
        Task<HeartbeatResult> HeartbeatAsync(String sessionId, String port);
        Task<Int32> GetRssiAsync(string sessionId, string port);
        Task PerformBondingAsync(string sessionId, string port);
        Task<DetectCommand> ExecuteDetectCommandAsync(String sessionId, String port, DetectCommand detectCommand);
        Task<DetectCatalog> GetCompatibleDetectCatalogAsync(string sessionId, string port);
        Task<IDetectCommandBuilder> CreateDetectCommandBuilderAsync(string sessionId, string port);

        Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(String sessionId, String port);
        /// <summary>
        /// deviceHandle matches a BondedDeviceInfo.DeviceHandle returned by
        /// GetBondedStreamingDevicesAsync.
        /// </summary>
        Task RemoveBondedStreamingDeviceAsync(String sessionId, String port, int deviceHandle);

        Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string sessionId);

        /// <summary>
        /// Returns a strategy value of the type StartBleReconnection accepts; StartBleReconnection
        /// and StopBleReconnection are synchronous and take arrays of ports.
        /// </summary>
        BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string sessionId);
        void StartBleReconnection(string sessionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy);
        void StopBleReconnection(string sessionId, string[] ports);
        Task<ValidateHIStateResult> ValidateHIStateAsync(string sessionId, string port, ValidateHIStateArgs args);

        ConnectionState GetConnectionState(string sessionId, string port);
    }
}
