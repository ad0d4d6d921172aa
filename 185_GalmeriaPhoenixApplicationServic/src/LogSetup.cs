using log4net;
using log4net.Appender;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

internal static class LogSetup
{
    /// <summary>
    /// Get the log files paths.
    /// </summary>
    public static string[] GetLogFilesPaths()
    {
        IList<string> logFilePaths = new List<string>();

        // Only rolling file appenders are listed; other file appenders are skipped.
        var appenders = LogManager.GetRepository().GetAppenders().OfType<RollingFileAppender>().ToArray();
        foreach (var appender in appenders)
        {
            var fileName = appender?.File ?? string.Empty;
            // Zero backups means only the active file is checked.
            var maxBackupFiles = appender?.MaxSizeRollBackups ?? 0;

            // The active file always has the given name
            if (File.Exists(fileName)) logFilePaths.Add(fileName);

            // Roll back files are appended with *.1 ... *.maxBackupFiles
            for (var backupFileIndex = 1; backupFileIndex <= maxBackupFiles; backupFileIndex++)
            {
                // For "app.log" with three backups the candidates are app.log.1 to app.log.3; gaps
                // are skipped because each is tested on its own.
                var rollBackFileName = $@"{fileName}.{backupFileIndex}";
                if (File.Exists(rollBackFileName)) logFilePaths.Add(rollBackFileName);
            }
        }

        return logFilePaths.ToArray();
    }
}
