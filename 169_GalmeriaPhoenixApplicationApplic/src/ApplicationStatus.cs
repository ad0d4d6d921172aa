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
        Stopped
    }
}
