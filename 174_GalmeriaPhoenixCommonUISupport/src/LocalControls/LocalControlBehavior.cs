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
    TapEndCall,
    // 179 CallControlCommands (the call-control push button); the name is a resource-key part (String.PushButtons.Control.Header.X)
    PressForCallControl
  }
}
