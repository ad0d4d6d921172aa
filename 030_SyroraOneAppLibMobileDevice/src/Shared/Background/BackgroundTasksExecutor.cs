/*
 * Runs every registered background task that reports it should execute, passing them to
 * ForEachParallelAsync. Each task's exception is caught and logged, so one failure does not stop
 * the others or reach the caller. The task collection is resolved lazily, on the first run.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Background;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Background
{
    public sealed class BackgroundTasksExecutor : IBackgroundTasksExecutor
    {
        private readonly IAppLogger<BackgroundTasksExecutor> _logger;
        private readonly Lazy<IEnumerable<IBackgroundTask>> _backgroundTasks;
        public BackgroundTasksExecutor(IAppLogger<BackgroundTasksExecutor> logger, Lazy<IEnumerable<IBackgroundTask>> backgroundTasks)
        {
            _logger = logger;
            _backgroundTasks = backgroundTasks;
        }

        public async Task RunAllBackgroundTasks()
        {
            // The filter is deferred, so ShouldBeExecuted is read while the tasks are enumerated,
            // not before.
            var filteredBackgroundTasks = _backgroundTasks.Value.Where(x => x.ShouldBeExecuted);

            await filteredBackgroundTasks.ForEachParallelAsync(async task =>
            {
                try
                {
                    await task.Run();
                    _logger.Information("Task: {TaskId} was executed in background", task.Id);
                }
                catch (Exception e)
                {
                    // An exception is logged with the task id and swallowed, so
                    // RunAllBackgroundTasks completes even when tasks fail.
                    _logger.Error(e, "Task: {TaskId} threw exception in background", task.Id);
                }
            });
        }
    }
}
