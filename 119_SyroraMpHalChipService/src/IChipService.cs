using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;
using System.Threading;
using System.Threading.Tasks;
using ErrorReport = Syrora.MpHal.ChipService.AdditionalErrorInformation;
using HIConfigurationPersistanceOption = Syrora.MpHal.ChipService.ChipCommands.HIConfigurationPersistanceOption;

namespace Syrora.MpHal.ChipService
{
    public interface IChipService
    {
        /// <summary>
        /// A session must exist before any medium, port or subscription can use its sessionId.
        /// </summary>
        void CreateSession(string sessionId, SessionData sessionData);

        /// <summary>
        /// Assign HW Id (medium) to a session.
        /// </summary>
        Task AssignMediumAsync(string sessionId, string mediumConnectionString, CancellationToken cancellationToken);

        Task CloseSessionAsync(string sessionId);

        SessionData GetSessionData(string sessionId);
        
        Task RemoveDetectedInstrumentAsync(string sessionId, string port);

        Task AddOrUpdateDetectedInstrumentAsync(string sessionId, string port, InstrumentDetails instrument);

        void Subscribe(string sessionId, IChipCallbacks callbacks);

        void Unsubscribe(string sessionId, IChipCallbacks callbacks);

        /// <summary>
        /// Runs several commands on one port in a single call and returns their result commands.
        /// </summary>
        Task<ChipCommand[]> ExecuteChipCommandsAsync(string sessionId, string port, params ChipCommand[] chipCommands);

        Task<ChipCommand> ExecuteChipCommandAsync(string sessionId, string port, ChipCommand chipCommand);

        /// <summary>
        /// Persistence option decides whether a flush is audible, persisted, or both.
        /// </summary>
        Task FlushDeviceDataAsync(string sessionId, string port, HIConfigurationPersistanceOption persistenceOption);

        /// <summary>
        /// Connect a port that has been set on a session
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">The port is given when connecting, but may not be used on Windows, where service determines the port via Hiid serael number (available from usb powerup connecion)</param>
        /// <param name="serialNumber">The (dummy)serial number of the instrument to connect</param>
        /// <param name="sessionType"></param>
        /// <param name="connectOptions">Only used for Windows OTA actions. Should be null when unused</param>
        /// <returns></returns>
        Task ConnectAsync(string sessionId, string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions);

        Task DisconnectAsync(string sessionId, string port, DisconnectOptions disconnectOptions);

        Task CloseAsync(string sessionId, string port);

        /// <summary>
        /// knownBlePorts defaults to null; the token cancels scanning, and StopPortScanningAsync
        /// ends it by connection id.
        /// </summary>
        Task StartPortScanningAsync(string sessionId, IPortScanningCallback callback, PortScanMode scanMode, ScanningType scanningType, CancellationToken token, string[] knownBlePorts = null);

        Task StopPortScanningAsync(string connectionId);

        Task<MediumParameters> RetrieveMediumParameterAsync(string connectionId);
        
        /// <summary>
        /// Set discardRuntimeMemoryMapVersionCheck to true to accept stored settings even when the
        /// runtime memory map version differs.
        /// </summary>
        bool HasStoredSettingsForInstrument(string connectionId, InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck = false);

        Task RestoreSettingsAsync(string connectionId, string port);

        Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string sessionId);

        /// <summary>
        /// Gets the BLE reconnect strategy supported by medium.
        /// </summary>
        /// <param name="sessionId">the session id</param>
        /// <returns>The ble reconnect strategy</returns>
        BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string sessionId);

        /// <summary>
        /// Starts ble reconnection 
        /// </summary>
        void StartBleReconnection(string sessionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy);

        /// <summary>
        /// stops ble reconnection 
        /// </summary>
        void StopBleReconnection(string sessionId, string[] ports);

        /// <summary>
        /// Synchronous query of the current state of one port in a session.
        /// </summary>
        ConnectionState GetConnectionState(string sessionId, string port);
    }
}
