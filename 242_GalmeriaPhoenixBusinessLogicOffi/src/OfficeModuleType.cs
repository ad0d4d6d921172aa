namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeModuleType
  {
    /// <summary>
    /// Single member at zero, so a default value selects it.
    /// </summary>
    Imc2RemModule = 0,
    Patient = 1 // h10e: the patient modules the office system lists
  }
}
