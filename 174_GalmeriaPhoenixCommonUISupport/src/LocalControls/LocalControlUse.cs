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
    ApplyDoubleTap,
    // The uses the overviews of 174/179/180 assign and read (their names are resource-key parts: own values)
    Off,
    Undefined,
    ShortPress,
    LongPress,
    VeryLongPress,
    AnswerCallButton,
    EndCallButton,
    TapAnswerCall,
    VolumeControlStepWise,
    VolumeControlWithControlWheel,
    PushButtonOne,
    VisualIndicationsOnly,
    VolumeControl,
    SingleUseCase,
    WheelVolumeControl
  }
}
