/*
 * The two incidence angle choices: 0 or 45 degrees.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Preferences.Enums
{
  public enum IncidenceAngle
  {
    Degrees0,
    Degrees45
  }
}
