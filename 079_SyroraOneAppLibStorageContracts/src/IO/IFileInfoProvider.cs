/*
 * Returns a file's full name and creation time as an immutable record.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.IO
{
    public interface IFileInfoProvider
    {
        FileInformation GetFileInfo(string pathToFile);
    }

    public sealed record FileInformation(string FullName, DateTime CreationTime);
}
