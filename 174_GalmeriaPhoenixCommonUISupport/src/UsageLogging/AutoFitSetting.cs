/*
 * AutoFit settings whose changes are usage-logged: measurement method and rationale.
 */
namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
  public enum AutoFitSetting
  {
    MeasurementMethod,
    Rationale
  }
}
