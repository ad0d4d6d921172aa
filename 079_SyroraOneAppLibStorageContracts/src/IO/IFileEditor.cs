/*
 * Abstracts file access by path: bytes are saved and read asynchronously, strings synchronously,
 * alongside copying with an explicit overwrite flag, existence checks and deletion.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.IO
{
    public interface IFileEditor
    {
        Task SaveBytesToFileAsync(string filePath, byte[] bytesToSave);

        void SaveStringToFile(string filePath, string content);

        void CopyFile(string sourceFilePath, string destinationFileName, bool overwrite);

        Task<byte[]> ReadBytesFromFileAsync(string filePath);

        string ReadStringFromFile(string filePath);

        bool CheckFileExists(string filePath);

        void DeleteFileFromPath(string filePath);
    }
}
