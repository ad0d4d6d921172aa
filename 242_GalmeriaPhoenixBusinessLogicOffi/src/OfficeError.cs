namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeError
  {
    /// <summary>
    /// Reported through OfficeErrorOccured to tell save failures from logging failures.
    /// </summary>
    Save = 0,
    Logging
  }
}
