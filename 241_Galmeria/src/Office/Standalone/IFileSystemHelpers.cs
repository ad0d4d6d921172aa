namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Interface of file system helpers
    /// </summary>
    public interface IFileSystemHelpers
    {
        /// <summary>
        /// Whether specified file exists.
        /// </summary>
        /// <param name="path">Given path to file.</param>
        /// <returns>True if file exists, false otherwise</returns>
        bool FileExists(string path);
    }
}
