using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common;

public static class TaskUtilities
{
    /// <summary>
    /// Used to create a task which is not awaited but handles exceptions within the task.
    /// The method is asynchronous and as such must be awaited but may not be awaited 
    /// </summary>
    /// <param name="task">the task to call within try catch</param>
    /// <param name="logger">if logger is applied, the exception will be logged</param>
    public static async Task FireAndForgetSafeAsync(this Task task, ILogger logger = null)
    {
        try
        {
            // Exceptions are logged and swallowed, so the returned task always completes
            // successfully, even when the wrapped task fails.
            await task.ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            logger?.Error("FireAndForgetSafeAsync", ex, "FireAndForgetSafeAsync");
        }
    }

    /// <summary>
    /// Used to run a task, which is not awaited. The task may be canceled by the token. 
    /// It handles exceptions within the task.
    /// The method is synchronous, which requires the task to finish within the sequence. It does not use await.     
    /// </summary>
    /// <param name="task">the task to call within try catch</param>
    /// <param name="token">token to cancel the task</param>
    /// <param name="logger">if logger is applied, the exception will be logged</param>
    public static void FireAndForgetAsync(this Task task, CancellationToken token, ILogger logger = null)
    {
        // The continuation runs on the thread pool and only logs a fault; once the token is
        // cancelled the continuation is cancelled too and the fault is not logged.
        _ = task.ContinueWith(res =>
        {
            if (res.Exception != null)
            {
                logger?.Error("Error", res.Exception, "FireAndForgetAsync");
            }
        }, token, TaskContinuationOptions.None, TaskScheduler.Default);
    }
}
