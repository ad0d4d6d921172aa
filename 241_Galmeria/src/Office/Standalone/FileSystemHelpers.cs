using System.IO;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Helper methods for accessing file system. These methods are defined for easy mocking.
    /// </summary>
    [Export(typeof(IFileSystemHelpers), IsSingleton = true)]
    public class FileSystemHelpers : IFileSystemHelpers
    {
        /// <inheritdoc cref="IFileSystemHelpers"/>
        public bool FileExists(string path)
        {
            // Wrapped so that tests can replace the file-system check.
            return File.Exists(path);
        }
    }
}
