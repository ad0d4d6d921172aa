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

        // Names the start (103) uses: Started is its state machine's Running; Starting, Closing and Closed have numbers of their own.
        Closing,
        Starting = 200,
        Started = Running,
        Closed = 201,
        // The name 174's usage logging reads the faulted state (the status that carries the exception) by
        Error = Faulted,
        // The name 179's ShouldCloseEntertainment reads the application's closing by (it force-closes the entertainment then)
        ShuttingDown = Closing
    }
}
