namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    public enum RemoteAssistanceConnectionStatus
    {
        NotConnected,
        Idle,
        ReadyToConnect,
        Connected,
        Reconnecting,
        NetworkIssues,
        Closing,
        ConnectionClosed,
        Failed,
        TransportConnectionError,
        HCPReconnecting,
        HCPDisconnected
    }

    /// <summary>A change of the session's connection state (public setters for XML round trips).</summary>
    public class RemoteAssistanceConnectionInfo
    {
        public RemoteAssistanceConnectionInfo()
        {
        }

        public RemoteAssistanceConnectionInfo(RemoteAssistanceConnectionStatus status)
        {
            Status = status;
        }

        public RemoteAssistanceConnectionStatus Status { get; set; }
    }

    /// <summary>Why the other side refused a message (the fitter's side reports it as a message with a wrong version).</summary>
    public enum SendMessageResponseErrorType
    {
        Unknown,
        WrongVersion
    }
}
