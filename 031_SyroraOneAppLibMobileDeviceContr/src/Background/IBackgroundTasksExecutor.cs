/*
 * Contract with one asynchronous call meant to run all background tasks.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Background;

public interface IBackgroundTasksExecutor
{
    Task RunAllBackgroundTasks();
}
