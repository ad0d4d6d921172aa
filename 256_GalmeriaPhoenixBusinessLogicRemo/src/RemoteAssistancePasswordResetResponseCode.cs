namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {
  /// <summary>
  /// Ok is the default value of an unset code.
  /// </summary>
  public enum RemoteAssistancePasswordResetResponseCode {
    Ok,
    InvalidEmail,
    ServiceNotAvailable,
    UnknownError,

    // Other names the callers use for the same values.
    success = Ok,
    inValidEmailOrFormat = InvalidEmail,
    connectionError = ServiceNotAvailable,
    backendError = UnknownError,
    Success = Ok,
    EmailNotFound = 4,
    ExceededRequestLimit = 5,
    InvalidBaseUri = 6
  }
}
