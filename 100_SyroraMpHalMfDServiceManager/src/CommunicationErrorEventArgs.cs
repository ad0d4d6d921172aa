/*
 * Event data for a communication failure on one session and port, with an error id, an info
 * message and whether the failure is recoverable.
 */
namespace Syrora.MpHal.MfDServiceManager;

public class CommunicationErrorEventArgs : ConnectionInfoEventArgs
{
    public CommunicationErrorEventArgs(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        : base(sessionId, port)
    {
        this.ErrorId = errorId;
        this.InfoMessage = infoMessage;
        this.Recoverable = recoverable;
    }

    public string ErrorId { get; }

    public string InfoMessage { get; }

    /// <summary>
    /// Set once from the constructor's recoverable argument and read-only afterwards.
    /// </summary>
    public bool Recoverable { get; }
}
