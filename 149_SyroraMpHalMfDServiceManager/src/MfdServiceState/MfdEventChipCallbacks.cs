using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.MfDServiceManager.MfdServiceState;

/// <summary>
/// Chip callbacks for one session/port pair; only events and medium reassignment are handled, every
/// other callback is ignored.
/// </summary>
public class MfdEventChipCallbacks: IChipCallbacks
    {
        /// <summary>
        /// Eventhandler for MfDEvents from the deviceService
        /// </summary>
        public event EventHandler<MfDEventEventArgs> EventReceivedHandler = (_, __) => { };
        public event Func<object, MfDConnectionStateEventArgs, Task>? MediumReassignedEvent;
        
        private readonly string port;
        private readonly string sessionId;

        public MfdEventChipCallbacks(string sessionId, string port)
        {
            this.sessionId = sessionId;
            this.port = port;
        }

        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
        {
        }

        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable,
            AdditionalErrorInformation additionalErrorInformation)
        {

        }

        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        {
        }

        public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)
        {
        }

        public void ProgramChanged(string sessionId, string port, string program)
        {
        }

        public void BleConnectionStateChanged(string sessionId, string port, bool connected)
        {
        }

        public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
        {
        }

        public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
        {
        }

        public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output)
        {
            // The chip service may report events for other connections; the match ignores case in
            // both session id and port.
            if (sessionId.Equals(this.sessionId, StringComparison.OrdinalIgnoreCase) && port.Equals(this.port, StringComparison.OrdinalIgnoreCase))
            {
                EventReceivedHandler.Invoke(this, new MfDEventEventArgs
                {
                    EventId = eventId,
                    Output = output,
                    Port = port,
                    ServiceId = serviceId,
                    SessionId = sessionId,
                    SequenceNumber = sequenceNumber,
                });
            }
        }

        /// <summary>
        /// Session id is passed through unfiltered, and the port is left unset in the arguments.
        /// </summary>
        public Task MediumReassigned(string sessionId)
        {
            return MediumReassignedEvent.InvokeAsync(this, new MfDConnectionStateEventArgs
            {
                SessionId = sessionId,
            });
        }
    }

public class MfDEventEventArgs
{
    /// <summary>
    /// Gets the session
    /// </summary>
    public string? SessionId { get; set; }

    /// <summary>
    /// The port of the connection where the event was received
    /// </summary>
    public string? Port { get; set; }

    /// <summary>
    /// Gets the serviceId from the utl declaration
    /// </summary>
    public int ServiceId { get; set; }

    /// <summary>
    /// Gets the eventId from the utl declaration
    /// </summary>
    public byte EventId { get; set; }

    /// <summary>
    /// Information passed by the device during service events to describe the MFD event cycle state
    /// </summary>
    public byte SequenceNumber { get; set; }

    /// <summary>
    /// Gets the output from the event
    /// </summary>
    public IReadOnlyDictionary<string, object>? Output { get; set; }
}

public class MfDConnectionStateEventArgs
{
    /// <summary>
    /// Gets the session
    /// </summary>
    public string? SessionId { get; set; }

    /// <summary>
    /// Get the port of the connection where the connection state changed
    /// </summary>
    public string? Port { get; set; }
}
