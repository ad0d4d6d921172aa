namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// Provides the log file paths to handle the process the log files for the trace log and sensor
    /// </summary>
    public interface ILogFileProvider
    {
        /// <summary>
        /// Path to the trace log
        /// </summary>
        string GetTraceLogFileName();
        /// <summary>
        /// Load the trace log
        /// </summary>
        /// <returns>String representation of the trace log</returns>
        string[] GetTraceLog();
        /// <summary>
        /// Log file paths to all log files.
        /// </summary>
        /// <returns>All the log files</returns>
        string[] GetLogFilesPaths();
    }
}
