namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
  public enum LocalControlUse
  {
    /// <summary>
    /// None is zero, so an unset value means no control use.
    /// </summary>
    None,
    ApplyShortPress,
    ApplyMediumPress,
    ApplyLongPress,
    ApplyVeryLongPress,
    TurnTheWheel,
    ApplyDoubleTap
  }
}
