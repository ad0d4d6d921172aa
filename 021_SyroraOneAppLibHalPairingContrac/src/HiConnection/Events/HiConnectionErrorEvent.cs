/*
 * Error event that adds an error id, an info message and a recoverable flag to the base session id
 * and port. The constructor sets all three once, and they stay read-only after that.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiConnectionErrorEvent : HiConnectionEventBase
{
    public HiConnectionErrorEvent(string sessionId, string port, string errorId, string infoMessage, bool recoverable) 
        : base(sessionId, port)
    {
        ErrorId = errorId;
        InfoMessage = infoMessage;
        Recoverable = recoverable;
    }
    
    /// <summary>
    /// These are known error id strings. The constructor does not check errorId against them, so
    /// any string is accepted.
    /// </summary>
    public const string UndefinedDisconnectErrorId = "GattUndefinedDisconnectError";
    public const string DisconnectedByHearingAidsId = "GattDisconnectedByHearingAid";
    public const string ConnectionTimeoutId = "GattConnectionTimeout";
    public const string ConnectionFailedId = "GattConnectionFailed";
    public const string OperationTimeoutId = "GattOperationTimeout";
    public const string MissingReleasePackageKey = "MissingReleasePackage";
    public const string UtlClientErrorId = "UtlClientError";
    
    public string ErrorId { get; }
    public string InfoMessage { get; }
    public bool Recoverable { get; }
}
