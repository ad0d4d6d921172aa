namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ClosingSessionFinishedResult
    {
        Saved,
        Canceled,
        Closed = 2
    }
}
