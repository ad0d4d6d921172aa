namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    /// <summary>
    /// Lifecycle status of a state machine engine, as read from Status and reported through
    /// StatusChanged.
    /// </summary>
    public enum StateMachineStatus
    {
        Created,
        Initializing,
        Ready,
        Running,
        Faulted,
        Stopped,

        // Other names the callers use for the same values.
        Inactive = Created,
        Parsing = Initializing,
        DISPOSED = Stopped,
        WaitingForMainWindowShow = Ready,
        Done = Stopped
    }
}
