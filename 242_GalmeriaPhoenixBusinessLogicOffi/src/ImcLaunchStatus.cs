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
    Error, //!< Error occured while attempting to launch application.
    Launched = Successful, //!< The name the bootstrapper's OfficeToRemAdapter reads.
    Blocked = 200, //!< The name the bootstrapper's OfficeToRemAdapter reads.
    // The names the office's IMC launchers use.
    OK = Successful,
    NotYetInitialized = 201,
    ErrorDuringProcessStart = Error,
    ModuleNotResolved = 4,
    NoSuitableModuleFound = 5
  }
}
