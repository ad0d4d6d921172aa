/*
 * Lists the full paths of the log files within a time window.
 */
namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public interface ILogFilesProvider
{
    string[] GetLogFilePaths(DateTime startTime, TimeSpan offset);
}
