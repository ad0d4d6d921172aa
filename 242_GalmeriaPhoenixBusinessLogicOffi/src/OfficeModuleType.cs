namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeModuleType
  {
    /// <summary>
    /// Single member at zero, so a default value selects it.
    /// </summary>
    Imc2RemModule = 0,
    Patient = 1, // the patient modules the office system lists
    AudiogramWithTympanogram = 2, // the REM modules 174's AutoFit module selection lists (own value)
    All = 3, // every module, 174's REM module launcher asks whether any is installed (own value)
    FittingModule = AudiogramWithTympanogram, // 179's MeasurementModulesPreferences lists the AutoFit modules by it, as 174's AutoFit module selection lists them
    ExternalMeasurement = AudiogramWithTympanogram // 174's AutoFitModuleResolver picks the REM module from the list its selection dialog shows
  }
}
