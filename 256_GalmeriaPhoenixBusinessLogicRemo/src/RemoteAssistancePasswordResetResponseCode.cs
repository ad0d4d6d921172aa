namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {
  /// <summary>
  /// Ok is the default value of an unset code.
  /// </summary>
  public enum RemoteAssistancePasswordResetResponseCode {
    Ok,
    InvalidEmail,
    ServiceNotAvailable,
    UnknownError,

    // Other names the callers use; connectionError and backendError are not shown to be any first value (255 sends backendError for an unavailable service, connectionError for any other error).
    success = Ok,
    inValidEmailOrFormat = InvalidEmail,
    connectionError = 200,
    backendError = 201,
    Success = Ok,
    EmailNotFound = 4,
    ExceededRequestLimit = 5,
    InvalidBaseUri = 6
  }
}
