/*
 * Bridges queue execution to an awaiting caller through a TaskCompletionSource, and the Set
 * methods translate the outcome into a CommandResult.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal abstract class HalCommandWrapper<TResult>(IHiCommandBase command) : HalCommandWrapper(command)
{
    public TaskCompletionSource<CommandResult<TResult>> CommandCompletion { get; } = new();
    protected TResult Result { get; set; }    
    
    /// <summary>
    /// SetResult throws if the source is already completed, so only one Set method may run per
    /// wrapper.
    /// </summary>
    public override void SetCompleted()
    {
        CommandCompletion.SetResult(CommandResult<TResult>.Success(Result));
    }

    public override void SetFailed(Exception ex)
    {
        CommandCompletion.SetResult(CommandResult<TResult>.Failure(ex));
    }

    public override void SetCancelled()
    {
        CommandCompletion.SetResult(CommandResult<TResult>.Cancelled());
    }
}
