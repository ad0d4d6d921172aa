namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
  /// <summary>
  /// Values are explicit, so reordering members leaves their numbers unchanged.
  /// </summary>
  public enum SpeechmappingCurveTypeId
  {
    Undefined = 0,
    InitialMeasurement = 1,
    VerificationLtass = 2,
    Percentile = 3,
    Target = 4
  }
}
