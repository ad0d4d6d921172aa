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
    ReadOnlyWarning
  }
}
