namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry
{
  /// <summary>
  /// Playing is zero, so a default-valued state reads as Playing, not Stopped.
  /// </summary>
  public enum TonePlaybackState
  {
    Playing,
    Stopped,
    // 179's in-situ audiometry view model: no tone playing
    Inactive = Stopped
  }
}
