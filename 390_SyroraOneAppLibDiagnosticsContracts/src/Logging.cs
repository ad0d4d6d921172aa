namespace Syrora.OneApp.Lib.Diagnostics.Contracts;

/// <summary>
/// Sets up the app's logging once, before the first entry is written.
/// </summary>
public interface IAppLoggerConfigurator
{
    void EnsureLoggerConfigured();
}

/// <summary>
/// The directory the log files are written to.
/// </summary>
public interface ILogFilesDirectoryProvider
{
    string GetAppLoggerDirectory();
}

/// <summary>
/// Masks the values of the log properties it matches, before any sink sees them.
/// </summary>
public interface ILogSensitiveDataMasker
{
    bool ShouldMatch(string propertyName);

    string ProcessProperty(string value);
}
