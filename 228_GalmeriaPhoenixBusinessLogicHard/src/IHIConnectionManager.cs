using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Discovers, connects and services hearing instruments. The usual order is CreateSession,
    /// Subscribe, DetectAsync or AssignMediumAsync, ConnectAsync, then later DisconnectAsync or
    /// CloseAsync and finally CloseSessionAsync. ConnectAsync and CloseAsync report their outcome
    /// through IHIConnectionCallbacks, not through the returned task, so a completed task does not
    /// mean the state change already happened. DetectAsync reports what it finds through
    /// IDetectionCallbacks; the task itself carries no result.
    /// </summary>
    public interface IHIConnectionManager
    {
        /// <summary>
        /// Scans for connected devices (usb cards or ble wireless interfaces)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="callbacks"></param>
        /// <param name="scanMode"></param>
        /// <returns>List of connected devices (usb cards or ble wireless interfaces) found</returns>
        Task DetectAsync(string sessionId, IDetectionCallbacks callbacks, InstrumentScanMode scanMode = InstrumentScanMode.FullScan);

        /// <summary>
        /// Same as the other DetectAsync overload, but knownBlePorts lists BLE ports already known
        /// to the caller.
        /// </summary>
        Task DetectAsync(string sessionId, IDetectionCallbacks callbacks, string[] knownBlePorts, InstrumentScanMode scanMode = InstrumentScanMode.FullScan);

        /// <summary>
        /// Abort ongoing detection
        /// </summary>
        /// <param name="sessionId"></param>
        Task AbortAsync(string sessionId);

        /// <summary>
        /// Plays side recognition beeps on the instrument.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">The port of the instrument.</param>
        /// <param name="volume"></param>
        Task PlaySideRecognitionBeepsAsync(string sessionId, string port, int volume);

        /// <summary>
        /// Create a session in the HiConnectionManager
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="sessionInfo"></param>
        void CreateSession(string sessionId, SessionInfo sessionInfo);

        /// <summary>
        /// Closes the session and release resources
        /// </summary>
        /// <param name="sessionId"></param>
        Task CloseSessionAsync(string sessionId);

        /// <summary>
        /// Attach data to an existing session
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="callbacks"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        Task<bool> AssignMediumAsync(string sessionId, IDetectionCallbacks callbacks, string connectionString);

        /// <summary>
        /// Abort currently ongoing medium assignment and remove sub-session
        /// </summary>
        /// <param name="sessionId"></param>
        Task AbortAssignMediumAsync(string sessionId);

        /// <summary>
        /// Establish a connection to the instrument
        /// Is asynchronous and sends call back to IHIConnectionCallbacks
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">Port of the instrument to connect</param>
        /// <param name="serialNumber">Expected serial number of the instrument on the port</param>
        /// <param name="connectionOption"><see cref="ConnectionOption"/></param>
        Task ConnectAsync(string sessionId, string port, string serialNumber, ConnectionOption connectionOption = ConnectionOption.None);

        /// <summary>
        /// Close the connection to the instrument
        /// Is asynchronous and sends call back to IHIConnectionCallbacks
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">Port of the instrument to close</param>
        Task CloseAsync(string sessionId, string port);

        /// <summary>
        /// Disconnect communications to the instrument
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">The port to disconnect the connection from</param>
        /// <param name="disconnectOption"></param>
        Task DisconnectAsync(string sessionId, string port, DisconnectOption disconnectOption = DisconnectOption.None);

        /// <summary>
        /// Sends an empty command to keep the instrument awake
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">The port to connect to</param>
        Task<HeartbeatResult> HeartbeatAsync(string sessionId, string port);

        /// <summary>
        /// Gets the signal strength (RSSI) of the connection to the instrument
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port">The port to connect to</param>
        Task<int> GetRssiAsync(string sessionId, string port);

        /// <summary>
        /// Register callbacks to notifications from connection phase
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="callbacks"></param>
        void Subscribe(string sessionId, IHIConnectionCallbacks callbacks);

        /// <summary>
        /// Unregister callbacks to notifications from connection phase
        /// </summary>
        /// <param name="sessionId"></param>
        void Unsubscribe(string sessionId, IHIConnectionCallbacks callbacks);

        /// <summary>
        /// Performs bonding during connect
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task PerformBondingAsync(string sessionId, string port);

        /// <summary>
        /// Perform detect command on instrument
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="detectCommand"></param>
        /// <returns></returns>
        public Task<DetectCommand> ExecuteDetectCommandAsync(string sessionId, string port, DetectCommand detectCommand);

        /// <summary>
        /// Gets the detection command catalog that instrument is supporting
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public Task<DetectCatalog> GetCompatibleDetectCatalogAsync(string sessionId, string port);
        /// <summary>
        /// Gets a new "builder" which is able to compose a DetectCommand
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public Task<IDetectCommandBuilder> CreateDetectCommandBuilderAsync(string sessionId, string port);

        /// <summary>
        /// Gets a list of all devices currently bonded to the hearing instrument.
        /// </summary>
        /// <returns>Bonded devices.</returns>
        Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port);

        /// <summary>
        /// Removes a device from the hearing instrument's bondings.
        /// </summary>
        Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle);
    }
}
