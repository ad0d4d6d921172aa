/*
 * Severity grades for an ACT result, from Normal to Severe.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  public enum PersonalizationActSeverity
  {
    Normal,
    Mild,
    Moderate,
    Severe,
  }
}
