/*
 * Event arguments for per-connection events, each tied to a session id and a port through
 * ConnectionInfoEventArgs. Every value is a get-only property assigned once in the constructor, so
 * it cannot be reassigned after the event is raised. No constructor checks for null.
 */
using Syrora.MpHal.HIConnectionManager;
using System;

namespace Syrora.MpHal.HIConnectionManager
{
	public class ConnectionInfoEventArgs : EventArgs
    {
        public string SessionId { get; }
        public string Port { get; }

        /// <summary>
        /// Protected, so this base is created only through the subclasses below.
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

    /// <summary>
    /// The value may hold several flag bits at once; for example, Ready |
    /// BackgroundOperationPending is 1 + 16 = 17, so test bits instead of comparing for equality.
    /// </summary>
    public class CommunicationStatesChangedEventArgs : ConnectionInfoEventArgs
    {
        public CommunicationStates CommunicationStates { get; }

        public CommunicationStatesChangedEventArgs(string sessionId, string port, CommunicationStates communicationStates) : base(sessionId, port)
        {
            this.CommunicationStates = communicationStates;
        }
    }

    /// <summary>
    /// AdditionalErrorInformation is typed as the abstract base, so a handler type-tests it, for
    /// example for BluetoothErrorInformation, to read GATT details; it may be null.
    /// </summary>
    public class CommunicationErrorEventArgs : ConnectionInfoEventArgs
    {
        public String ErrorId { get; }
        public string InfoMessage { get; }
        public bool Recoverable { get; }
        public AdditionalErrorInformation AdditionalErrorInformation { get; }

        public CommunicationErrorEventArgs(string sessionId, string port, String errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation) : base(sessionId, port)
        {
            ErrorId = errorId;
            InfoMessage = infoMessage;
            Recoverable = recoverable;
            this.AdditionalErrorInformation = additionalErrorInformation;
        }
    }

    public class ConnectionStateChangedEventArgs : ConnectionInfoEventArgs
    {
        public ConnectionState ConnectionState { get; }

        public ConnectionStateChangedEventArgs(string sessionId, string port, ConnectionState connectionState) : base(sessionId, port)
        {
            this.ConnectionState = connectionState;
        }
    }

    /// <summary>
    /// Holds 0 or 1, whichever alias name the sender used.
    /// </summary>
    public class BleConnectionStateChangedEventArgs : ConnectionInfoEventArgs
    {
        public BleConnectionState BleConnectionState { get; }

        public BleConnectionStateChangedEventArgs(string sessionId, string port, BleConnectionState bleConnectionState) : base(sessionId, port)
        {
            this.BleConnectionState = bleConnectionState;
        }
    }

    public class BleBondingStateChangedEventArgs : ConnectionInfoEventArgs
    {
        public BondingState BondingState { get; }

        public BleBondingStateChangedEventArgs(string sessionId, string port, BondingState bondingState) : base(sessionId, port)
        {
            this.BondingState = bondingState;
        }
    }
}
