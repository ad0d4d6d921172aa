namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ClosingSessionFinishedResult
    {
        Saved,
        Canceled,
        Closed = 2,
        // 179's RemSettingsViewModel: a session close put off (the tool stays open, as ProgramManager/InSitu read Canceled)
        PostponeClosingSession = Canceled,
        Aborted = Canceled, // RemSettingsViewModelOld ("we did not exit REM")
        // 179 DisconnectGuard's GuardUtils.CancelDisconnect (the save dialog cancelled or the connection lost before the disconnect)
        Disconnected = Canceled,
        // 179's SaveSettingsViewModel: the session saved, or not (cancelled or failed)
        Success = Saved,
        CancelledOrFailure = Canceled
    }
}
