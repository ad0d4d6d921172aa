/*
 * Wraps a file path so that a report request can name an existing PDF to use.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public sealed class PrintoutFilePath
    {
        public PrintoutFilePath(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }
}
