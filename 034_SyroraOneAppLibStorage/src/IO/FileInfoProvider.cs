/*
 * Reads a file's full path and creation time into a FileInformation record. Any exception is
 * logged and turned into a null result.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Storage.IO;

public sealed class FileInfoProvider : IFileInfoProvider
{
    private readonly IAppLogger<FileInfoProvider> _appLogger;

    public FileInfoProvider(IAppLogger<FileInfoProvider> appLogger)
    {
        _appLogger = appLogger;
    }

    public FileInformation? GetFileInfo(string pathToFile)
    {
        try
        {
            // Constructing FileInfo does not require the file to exist, so a missing file still
            // produces a result. Null comes only from an exception.
            FileInfo fileInfo = new(pathToFile);
            return new FileInformation(fileInfo.FullName, fileInfo.CreationTime);
        }
        catch (Exception ex)
        {
            _appLogger.Error(ex, "Failed to check file: {pathToFile}", new object[] { pathToFile }, nameof(GetFileInfo));
            return null;
        }
    }
}
