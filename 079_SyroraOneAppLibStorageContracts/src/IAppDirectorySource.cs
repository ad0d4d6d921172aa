/*
 * Supplies the app's data and cache directory paths as strings.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts
{
    public interface IAppDirectorySource
    {
        string AppDataDirectory { get; }

        string AppCacheDirectory { get; }
    }
}
