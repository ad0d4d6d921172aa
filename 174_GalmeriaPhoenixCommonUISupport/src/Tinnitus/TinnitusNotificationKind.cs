namespace Galmeria.Phoenix.CommonUI.Support.Tinnitus
{
  /// <summary>
  /// These are the kinds accepted by ITinnitusNotificationsService requests.
  /// </summary>
  public enum TinnitusNotificationKind
  {
    SafetyVolumeLevelExceeded,
    AgeWarning,
    ExitingMuted,
    ReadOnlyWarning,
    // The names 179's TinnitusViewModel requests them by (volume trimmer change -> the safety-level check,
    // client age change -> the age warning, closing -> the exiting-muted warning)
    TrimmerChange = SafetyVolumeLevelExceeded,
    ClientAgeChange = AgeWarning,
    Exiting = ExitingMuted
  }
}
