namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {
  /// <summary>
  /// Ok is the default value of an unset code.
  /// </summary>
  public enum RemoteAssistancePasswordResetResponseCode {
    Ok,
    InvalidEmail,
    ServiceNotAvailable,
    UnknownError
  }
}
