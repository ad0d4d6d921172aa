namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeError
  {
    /// <summary>
    /// Reported through OfficeErrorOccured to tell save failures from logging failures.
    /// </summary>
    Save = 0,
    Logging,
    SaveInstrumentLoggingError = Logging, // the error info provider's name
    OperationError = 2, // any other failed office operation
    // 174's office error handlers: the save handler's dialog is the save error's (String.Confirmation.OfficeError.Save); the office not started (own value)
    CannotSaveDocumentFile = Save,
    OfficeNotStarted = 3
  }
}
