/*
 * Maps each file the directory editor lists to its FileInformation. The Select is deferred, so
 * file info is read only when the caller enumerates the result.
 */
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public sealed partial class LogFilesProvider
{
    /// <summary>
    /// No directory gives no files.
    /// </summary>
    private IEnumerable<FileInformation> GetFilesInfoFromDirectory(string directory)
    {
        if (!_directoryEditor.Exists(directory))
        {
            return Enumerable.Empty<FileInformation>();
        }

        return _directoryEditor.GetFiles(directory).Select(_fileInfoProvider.GetFileInfo);
    }
}
