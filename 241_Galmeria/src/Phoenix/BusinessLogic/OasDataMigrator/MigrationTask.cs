using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

/// <summary>
/// Runs its action on the thread pool. Abort only asks the action to stop: the action checks IsCancellationRequested or
/// calls ThrowIfCancellationRequested, and the OperationCanceledException it throws ends the task as canceled.
/// </summary>
internal sealed class MigrationTask : IMigrationTask
{
    private readonly Action action;
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
    private readonly CancellationToken token;

    public MigrationTask(Action action)
    {
        this.action = action;
        // The token keeps answering after Dispose, so an action still running then can still check it.
        token = cancellation.Token;
    }

    public bool IsCancellationRequested => token.IsCancellationRequested;

    /// <summary>
    /// Starts the action and returns at once; its progress and end are reported by the action itself.
    /// </summary>
    public void Run() => Task.Run(action, token);

    public void Abort() => cancellation.Cancel();

    public void ThrowIfCancellationRequested() => token.ThrowIfCancellationRequested();

    public void Dispose() => cancellation.Dispose();
}
