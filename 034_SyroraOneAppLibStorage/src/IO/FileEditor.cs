/*
 * Passes reading, writing, copying, existence checks and deletion straight through to
 * System.IO.File. Exceptions from those calls reach the caller unchanged, except that deleting a
 * missing file does nothing.
 */
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Storage.IO;

public sealed class FileEditor : IFileEditor
{
    public Task SaveBytesToFileAsync(string filePath, byte[] bytesToSave)
    {
        return File.WriteAllBytesAsync(filePath, bytesToSave);
    }

    public void SaveStringToFile(string filePath, string content)
    {
        // Replaces any existing content of the file rather than appending to it.
        File.WriteAllText(filePath, content);
    }

    public void CopyFile(string sourceFilePath, string destinationFileName, bool overwrite)
    {
        // When overwrite is false, an existing destination makes File.Copy throw.
        File.Copy(sourceFilePath, destinationFileName, overwrite);
    }

    public Task<byte[]> ReadBytesFromFileAsync(string filePath)
    {
        return File.ReadAllBytesAsync(filePath);
    }

    public string ReadStringFromFile(string filePath)
    {
        return File.ReadAllText(filePath);
    }

    public bool CheckFileExists(string filePath)
    {
        return File.Exists(filePath);
    }

    public void DeleteFileFromPath(string filePath)
    {
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }
}
