/*
 * Produces PDF bytes for a report request, emails such bytes to an address or saves them under a
 * suggested file name, and exposes a resource prefix string.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Reports;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public interface IPdfFileLogic
    {
        string ResourcePrefix { get; }

        /// <summary>
        /// The default generation parameters may be left out, in which case they arrive as null.
        /// </summary>
        byte[] GetPdfData(ReportRequest request, PdfGenerationParameters defaultGenerationParameters = null);

        void EmailPdf(byte[] pdf, string attachmentName, string emailAddress, DateTime currentSessionTime);

        bool SavePdf(byte[] pdf, string suggestedFileName);
    }
}
