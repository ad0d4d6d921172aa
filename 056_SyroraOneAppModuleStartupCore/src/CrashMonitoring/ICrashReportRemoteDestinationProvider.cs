/*
 * Maps a crash report file name to its remote destination path.
 */
namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public interface ICrashReportRemoteDestinationProvider
{
    string GetDestinationPath(string fullFileName);
}
