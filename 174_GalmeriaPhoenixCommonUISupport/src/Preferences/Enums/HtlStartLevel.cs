/*
 * Start levels offered for HTL measurement, as decibel offsets above or below.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Preferences.Enums
{
  public enum HtlStartLevel
  {
    Decibels10Above,
    Decibels20Above,
    Decibels30Above,
    Decibels20Below
  }
}
