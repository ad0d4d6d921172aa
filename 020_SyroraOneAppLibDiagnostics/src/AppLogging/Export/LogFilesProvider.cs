/*
 * Selects the app's log files by creation time for export. It asks the directory provider for the
 * logger directory, reads the file details found there, keeps the files whose creation time passes
 * FilterByTime and returns their full paths. With no matching files the result is an empty array.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed partial class LogFilesProvider : ILogFilesProvider
{
    private readonly ILogFilesDirectoryProvider _logFilesDirectoryProvider;
    private readonly IDirectoryEditor _directoryEditor;
    private readonly IFileInfoProvider _fileInfoProvider;

    public LogFilesProvider(ILogFilesDirectoryProvider logFilesDirectoryProvider, IDirectoryEditor directoryEditor, IFileInfoProvider fileInfoProvider)
    {
        _logFilesDirectoryProvider = logFilesDirectoryProvider;
        _directoryEditor = directoryEditor;
        _fileInfoProvider = fileInfoProvider;
    }

    public string[] GetLogFilePaths(DateTime startTime, TimeSpan offset)
    {
        var logsDirectory = _logFilesDirectoryProvider.GetAppLoggerDirectory();
        var fileInformationInDirectory = GetFilesInfoFromDirectory(logsDirectory);
        return fileInformationInDirectory
            .Where(x => FilterByTime(startTime, x.CreationTime, offset))
            .Select(x => x.FullName)
            .ToArray();
    }

    private bool FilterByTime(DateTime startTime, DateTime time, TimeSpan offset)
    {
        // A file is kept if it was created no more than offset before startTime; with startTime
        // 12:00 and offset 2h, a file from 10:30 passes (1.5h), one from 9:00 fails (3h), and one
        // from 13:00 passes because the difference is negative.
        return startTime - time <= offset;
    }
}
