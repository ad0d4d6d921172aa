using System;
using System.IO;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    /// <summary>
    /// Serves a ready-made PDF read from disk instead of generating one. The provider maps the file
    /// id and a locale to a path, and the report parameter and generation parameters play no part
    /// in the result.
    /// </summary>
    public class FileBasedPdfGenerator : IPdfGenerator
    {
        private readonly IPrintoutFilePathProvider filePathProvider;

        private readonly string fileId;
        
        public FileBasedPdfGenerator(string fileId, IPrintoutFilePathProvider filePathProvider)
        {
            this.filePathProvider = filePathProvider;
            this.fileId = fileId;
        }

        public byte[] GeneratePdf(string reportLocale, object reportParameter, PdfGenerationParameters parameters)
        {
            // Without a provider the path is null, and reading then throws in Load.
            string path = filePathProvider?.GetPrintoutFilePath(fileId, reportLocale);
            return Load(path);
        }

        /// <summary>
        /// Reports availability when the provider gives a path for the locale; whether the file
        /// exists is not checked here.
        /// </summary>
        public bool IsAvailable(string locale)
        {
            return filePathProvider?.GetPrintoutFilePath(fileId, locale) != null;
        }

        /// <summary>
        /// A read failure, including a null or missing path, is logged with its message and then
        /// rethrown to the caller unchanged.
        /// </summary>
        private byte[] Load(string path)
        {
            try
            {
                return File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                e.Logger<FileBasedPdfGenerator>().Error(e.Message);
                throw;
            }
        }
    }
}
