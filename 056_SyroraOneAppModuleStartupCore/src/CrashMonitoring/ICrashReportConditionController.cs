/*
 * Asynchronously decides whether a crash report may currently be sent.
 */
namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public interface ICrashReportConditionController
{
    Task<bool> CanReportCrash();
}
