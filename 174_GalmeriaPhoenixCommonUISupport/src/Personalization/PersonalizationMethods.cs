namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  /// <summary>
  /// Questionnaire is zero and is the default for an unset method.
  /// </summary>
  public enum PersonalizationMethods
  {
    Questionnaire,
    AudibleContrastThreshold,

    /// <summary>The audible contrast threshold (ACT) method, as the personal profile names it.</summary>
    Act = AudibleContrastThreshold
  }
}
