/*
 * Defines the event-argument types raised per connection. A shared base holds the session id and
 * port, and one subclass per event kind adds its payload as read-only properties set once in the
 * constructor.
 */
using System;

namespace Syrora.MpHal.ChipService
{
    public class ConnectionInfoEventArgs : EventArgs
    {
        public string SessionId { get; }
        public string Port { get; }

        /// <summary>
        /// The constructor is protected, so this base can only be created through a subclass. No
        /// argument is checked, and nulls are stored as given.
        /// </summary>
        protected ConnectionInfoEventArgs(string sessionId, string port)
        {
            SessionId = sessionId;
            Port = port;
        }
    }

    public class ProgramChangedEventArgs : ConnectionInfoEventArgs
    {
        public string Program { get; }

        public ProgramChangedEventArgs(string sessionId, string port, string program) : base(sessionId, port)
        {
            Program = program;
        }
    }

    public class CommunicationStatesChangedEventArgs : ConnectionInfoEventArgs
    {
        public CommunicationStates CommunicationStates { get; }

        public CommunicationStatesChangedEventArgs(string sessionId, string port, CommunicationStates communicationStates) : base(sessionId, port)
        {
            CommunicationStates = communicationStates;
        }
    }

    public class CommunicationErrorEventArgs : ConnectionInfoEventArgs
    {
        /// <summary>
        /// The error id is kept as text, not as the ErrorId enum that ChipServiceException carries.
        /// </summary>
        public string ErrorId { get; }

        public string InfoMessage { get; }

        /// <summary>
        /// True means retrying the failed action might succeed, matching the meaning of
        /// ChipServiceException.Recoverable.
        /// </summary>
        public bool Recoverable { get; }

        /// <summary>
        /// Holds a subclass such as BluetoothErrorInformation. The abstract base type has no
        /// members, so subscribers must type-test the value to read any detail, and a null passes
        /// through unchecked.
        /// </summary>
        public AdditionalErrorInformation AdditionalErrorInformation { get; }

        public CommunicationErrorEventArgs(
            string sessionId,
            string port,
            string errorId,
            string infoMessage,
            bool recoverable,
            AdditionalErrorInformation additionalErrorInformation) : base(sessionId, port)
        {
            ErrorId = errorId;
            InfoMessage = infoMessage;
            Recoverable = recoverable;
            AdditionalErrorInformation = additionalErrorInformation;
        }
    }

    public class ConnectionStateChangedEventArgs : ConnectionInfoEventArgs
    {
        public ConnectionState ConnectionState { get; }

        public ConnectionStateChangedEventArgs(string sessionId, string port, ConnectionState connectionState) : base(sessionId, port)
        {
            ConnectionState = connectionState;
        }
    }

    public class BleConnectionStateChangedEventArgs : ConnectionInfoEventArgs
    {
        public BleConnectionState BleConnectionState { get; }

        public BleConnectionStateChangedEventArgs(string sessionId, string port, BleConnectionState bleConnectionState) : base(sessionId, port)
        {
            BleConnectionState = bleConnectionState;
        }
    }

    /// <summary>
    /// Reports the Bluetooth bond state for the given session and port. As in the sibling classes,
    /// the value is stored without checks.
    /// </summary>
    public class ChipBleBondingStateChangedEventArgs : ConnectionInfoEventArgs
    {
        public ChipBleBondingStateChangedEventArgs(string sessionId, string port, ChipBluetoothBond bondingState) : base(sessionId, port)
        {
            BondingState = bondingState;
        }

        public ChipBluetoothBond BondingState { get; }
    }
}
