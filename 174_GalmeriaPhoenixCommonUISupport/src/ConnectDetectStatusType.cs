namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ConnectDetectStatusType
    {
        None,
        MedicalRisk,
        BlockingWarning,
        Warning,
        ImportantNotBlocking,

        // From the callers (179's detect-connect notifications): Error keeps the fitting from going on (the one-window
        // view model lets no selection with an Error status continue); Info (also written Information) only informs.
        Error,
        Info,
        Information = Info,
        // 179's SelectedInstrumentsConflictStepViewModel lets no selection with a Stop status continue (as Error above)
        Stop = Error,
        // 179's CustomStyleInvalidAcousticsNotification: a status that lets the fitting go on and only informs (as Info above)
        Success = Info
    }
}
