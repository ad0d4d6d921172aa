using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

public sealed class LogFileDirectoryProvider : ILogFilesDirectoryProvider
{
    private readonly ILoggerParameterProvider _loggerParameterProvider;
    private const string LogsSubdirectoryName = "logs";

    /// <summary>
    /// On Android tries the parent of the external cache directory first, then the parent of the
    /// internal files directory, then MyDocuments; it throws only if all of them fail.
    /// </summary>
    private string GetLogDirectory()
    {
        var destination =
#if ANDROID
            CreateValidDirectory(Android.App.Application.Context.ExternalCacheDir?.Parent)
            ?? CreateValidDirectory(Android.App.Application.Context.FilesDir?.Parent) ??
#endif
            CreateValidDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments))
            ?? throw new InvalidOperationException("Can not create a path for application logs");
        return destination;
    }

    /// <summary>
    /// Returns null when a directory cannot be created, so that the caller can move on to the next
    /// candidate location.
    /// </summary>
    private string? CreateValidDirectory(string? directory)
    {
        if (directory is null)
        {
            return null;
        }

        try
        {
            // Create logs directory
            var newDirectoryLogs = Path.Combine(directory, LogsSubdirectoryName);
            CreateDirectoryIfNotExists(newDirectoryLogs);

            // Create subdirectory from configuration
            var newDirectory = Path.Combine(newDirectoryLogs, GetDestinationDirectoryName());
            // The final path is <base>/logs/<LogDirectoryName>.
            CreateDirectoryIfNotExists(newDirectory);

            return newDirectory;
        }
        catch
        {
            return null;
        }
    }

    public LogFileDirectoryProvider(ILoggerParameterProvider loggerParameterProvider)
    {
        _loggerParameterProvider = loggerParameterProvider;
    }

    /// <summary>
    /// The directories are checked again on every call, and created if they are missing.
    /// </summary>
    public string GetAppLoggerDirectory()
    {
        var destination = GetLogDirectory();
        return destination;
    }

    private string GetDestinationDirectoryName()
    {
        return _loggerParameterProvider.LogDirectoryName;
    }

    private static void CreateDirectoryIfNotExists(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
