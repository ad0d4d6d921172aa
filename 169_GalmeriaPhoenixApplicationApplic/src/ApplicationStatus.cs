namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Overall lifecycle state that IApplicationStatusController reports and changes.
    /// </summary>
    public enum ApplicationStatus
    {
        Unknown,
        Initializing,
        Running,
        Faulted,
        Stopped,

        // Names the start (103) uses: the same values, and the closing of the application.
        Closing,
        Starting = Initializing,
        Started = Running,
        Closed = Stopped
    }
}
