using System.IO;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// The file system as the user interface asks it (whether a document it offers is there).
    /// </summary>
    [Export(typeof(IFileSystemHelpers), IsSingleton = true)]
    public class FileSystemHelpers : IFileSystemHelpers
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
