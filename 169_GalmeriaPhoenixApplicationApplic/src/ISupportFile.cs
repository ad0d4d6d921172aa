namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISupportFile
    {
        /// <summary>
        /// Saves the support file.
        /// </summary>
        /// <param name="path">The path.</param>
        void SaveSupportFile(string path, string[] excludedLogFiles = null);
    }
}
