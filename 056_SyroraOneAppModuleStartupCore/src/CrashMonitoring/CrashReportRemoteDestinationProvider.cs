/*
 * Builds the remote path for a crash log file by joining "logs", the app version, the installation
 * id and the file name in that order, dropping any local directories from the given name.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;

namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public sealed class CrashReportRemoteDestinationProvider : ICrashReportRemoteDestinationProvider
{
    private const string RootDirectory = "logs";

    private readonly IAppConfiguration _appConfiguration;

    public CrashReportRemoteDestinationProvider(IAppConfiguration appConfiguration)
    {
        _appConfiguration = appConfiguration;
    }

    public string GetDestinationPath(string fullFileName)
    {
        // Only the last segment is kept, so "/data/tmp/crash.txt" becomes "crash.txt".
        string fileName = Path.GetFileName(fullFileName);

        string directories = PreparePath();

        // Path.Join inserts the platform's directory separator between segments.
        return Path.Join(directories, fileName);
    }

    private string PreparePath()
    {
        var version = _appConfiguration.ApplicationVersion;
        string id = _appConfiguration.AnonymousApplicationInstallationId.ToString();

        string path = Path.Join(RootDirectory, version.ToString(), id);
        return path;
    }
}
