/*
 * Gets an info sheet file name, with an optional culture, and prints a PDF from a generation task
 * using a default page orientation.
 */
using System.Globalization;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public interface IPdfFileSupport
    {
        string GetInfoSheetFileName(string fileId, CultureInfo cultureInfo = null);

        void PrintPdf(IPdfGenerationTask generationTask, PageOrientation defaultPageOrientation);
    }
}
