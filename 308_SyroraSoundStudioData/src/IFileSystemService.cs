/*
 * Wraps path handling, directory and file existence checks, deletion, opening streams, file names
 * and temporary file names behind one interface. Code then uses these operations through an
 * instance instead of the static System.IO types.
 */
using System.IO;

namespace Syrora.SoundStudio.Data
{
    public interface IFileSystemService
    {
        string PathCombine(string part1, string part2);
        string PathDirectoryName(string path);

        void DirectoryEnsure(string directoryPath);

        bool FileExists(string path);
        void FileDelete(string path);
        Stream FileOpen(string path, FileMode open, FileAccess read);
        Stream FileOpen(string path, FileMode open, FileAccess read, FileShare share);

        Stream OpenRead(string path);

        bool DirectoryExists(string path);

        string GetTempFileName();

        string GetFileName(string path);

        string GetFileNameWithoutExtension(string path);
    }
}
