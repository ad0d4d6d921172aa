namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

public enum EvtenoStatus
{
    /// <summary>
    /// Unknown is zero, so a default-initialised EvtenoInfo reports Unknown.
    /// </summary>
    Unknown = 0,
    Disabled,
    InvalidConfiguration,
    InvalidLanguage,
    ServerUnreachable,
    Sent,
    InvalidCertHashInConfiguration,
    Success = 7,
    Ok = Success,
    IgnoredDueToBimodal = 8,
}
