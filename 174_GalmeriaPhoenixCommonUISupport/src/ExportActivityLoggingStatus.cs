namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ExportActivityLoggingStatus
    {
        Ok,
        PathIsTooLong,
        SavingFailed,
        UnauthorizedAccess,
        UnknownError,
        // 179 ExportClientActivityLogModule (any other status is reported as the export's failure)
        Success = Ok
    }
}
