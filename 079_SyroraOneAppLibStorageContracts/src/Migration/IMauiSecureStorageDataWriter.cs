/*
 * Declares an asynchronous key/value save into secure storage that yields a bool.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    public interface IMauiSecureStorageDataWriter
    {
        Task<bool> Save(string key, string value);
    }
}
