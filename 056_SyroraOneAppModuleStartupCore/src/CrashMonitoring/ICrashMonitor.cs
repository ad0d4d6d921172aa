/*
 * Entry point for scheduling the upload of collected crash logs.
 */
namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public interface ICrashMonitor
{
    void ScheduleCrashLogsUpload();
}
