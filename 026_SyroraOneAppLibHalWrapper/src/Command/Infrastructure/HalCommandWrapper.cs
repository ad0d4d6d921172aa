/*
 * A non-generic base that lets queues hold commands of any result type; it copies the command's
 * type name, priority and bundling flag at construction for routing and logging.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal abstract class HalCommandWrapper
{
    protected HalCommandWrapper(IHiCommandBase command)
    {
        CommandName = command.GetType().Name;
        CommandPriority = command.Priority;
        CanBeBundled = command.CanBeBundled;
    }

    public string CommandName { get; }
    public CommandPriority CommandPriority { get; }
    public bool CanBeBundled { get; }
    public abstract Task ExecuteAsync();
    public abstract void SetCompleted();
    public abstract void SetFailed(Exception ex);
    public abstract void SetCancelled();
}
