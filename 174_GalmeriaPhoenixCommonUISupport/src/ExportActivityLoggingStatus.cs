namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ExportActivityLoggingStatus
    {
        Ok,
        PathIsTooLong,
        SavingFailed,
        UnauthorizedAccess,
        UnknownError
    }
}
