/*
 * Passes existence checks and whole-file text reads straight to System.IO.File, so callers reach
 * the file system through IFileProvider.
 */
using System.IO;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IFileProvider), IsSingleton = true)]
    public class FileProvider : IFileProvider
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path); 
        }
    }
}
