/*
 * Wraps System.IO.Directory calls behind an interface so that directory checks, creation and file
 * listing can be substituted. Each method passes its arguments straight through.
 */
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Storage.IO;

internal sealed class DirectoryEditor : IDirectoryEditor
{
    public bool Exists(string path)
    {
        return Directory.Exists(path);
    }

    public DirectoryInfo Create(string path)
    {
        return Directory.CreateDirectory(path);
    }

    public string[] GetFiles(string path)
    {
        return Directory.GetFiles(path);
    }

    public string[] GetFiles(string path, string searchPattern)
    {
        return Directory.GetFiles(path, searchPattern);
    }

    /// <summary>
    /// The existence check comes first, so calling this for a folder that already exists does
    /// nothing.
    /// </summary>
    public void EnsureDirectoryCreated(string path)
    {
        // Only run if the directory doesn't exist.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
