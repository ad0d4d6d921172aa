/*
 * Immutable event data reporting a connection's new ConnectionState along with its connection id
 * and port, all set once in the constructor.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(string connectionId, string port, ConnectionState connectionState)
        {
            ConnectionId = connectionId;
            Port = port;
            ConnectionState = connectionState;
        }

        public string ConnectionId { get; }

        public string Port { get; }

        public ConnectionState ConnectionState { get; }
    }
}
