namespace Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;

/// <summary>
///     Reasons why a user can't start using remote mic
/// </summary>
public enum RemoteMicError
{
    /// <summary>
    /// AlreadyStarted is a return value from Start; a second start is not treated as success.
    /// </summary>
    AnotherOutputDevice,
    AlreadyStarted,
    NotAllowedToUseMicrophone,
    General
}
