namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeError
  {
    /// <summary>
    /// Reported through OfficeErrorOccured to tell save failures from logging failures.
    /// </summary>
    Save = 0,
    Logging,
    SaveInstrumentLoggingError = Logging, // h10e: the error info provider's name
    OperationError = 2 // h10e: any other failed office operation
  }
}
