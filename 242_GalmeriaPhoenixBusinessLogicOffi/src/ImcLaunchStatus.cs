namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum ImcLaunchStatus
  {
    /// <summary>
    /// Zero is Unknown, so a default value means the status has not been set.
    /// </summary>
    Unknown = 0, //!< Launch status yet to be determined.
    Successful, //!< Application successfully launched.
    AlreadyRunning, //!< Another instance of the application appears to be running.
    Error //!< Error occured while attempting to launch application.
  }
}
