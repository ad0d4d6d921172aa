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
    Target = 4,
    // 179's AutoFit print graph shows the mean-70 and WDRC targets (own values)
    TargetMean70 = 5,
    TargetWdrc = 6
  }
}
