/*
 * Abstracts directory access by path: checking, creating, and listing contained files, optionally
 * by search pattern.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.IO
{
    public interface IDirectoryEditor
    {
        bool Exists(string path);

        DirectoryInfo Create(string path);

        void EnsureDirectoryCreated(string path);

        string[] GetFiles(string path);

        string[] GetFiles(string path, string searchPattern);
    }
}
