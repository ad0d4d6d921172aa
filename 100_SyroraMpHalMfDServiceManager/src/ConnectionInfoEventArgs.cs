/*
 * Base event data that names the session and port an event belongs to; its constructor is
 * protected, so only subclasses are created.
 */
using System;

namespace Syrora.MpHal.MfDServiceManager;

public class ConnectionInfoEventArgs : EventArgs
{
    protected ConnectionInfoEventArgs(string sessionId, string port)
    {
        this.SessionId = sessionId;
        this.Port = port;
    }

    public string SessionId { get; }

    public string Port { get; }
}
