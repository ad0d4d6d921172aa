namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
  /// <summary>
  /// Tap variants exist only for answering and ending calls, not for rejecting.
  /// </summary>
  public enum LocalControlBehavior
  {
    ProgramSwitch,
    VolumeControl,
    Mute,
    Shutdown,
    AnswerCall,
    RejectCall,
    EndCall,
    TapAnswerCall,
    TapEndCall
  }
}
