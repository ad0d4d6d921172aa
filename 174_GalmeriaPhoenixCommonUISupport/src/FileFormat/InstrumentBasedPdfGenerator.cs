/*
 * Builds a printout PDF from existing PDF files on disk, one for each side of the instrument
 * selection. The file path provider derives each path from the file id, the locale and that side's
 * instrument style, fitting level and family name. When both sides resolve to the same path, or to
 * instruments with equal style and fitting level, only the left file is returned. Otherwise the
 * two files are concatenated, left pages first. IsAvailable reports whether at least one of the
 * two files exists. A missing file loads as null rather than failing.
 */
using System;
using System.IO;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using InstrumentSelectionManager = Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // 202's HipcConfiguration extensions (171 repeats Style/FittingLevel with the same signatures; this inner import is found first)

    public class InstrumentBasedPdfGenerator : IPdfGenerator
    {
        /// <summary>
        /// May be null; then both paths are null, File.Exists(null) is false, GeneratePdf returns
        /// null and IsAvailable returns false.
        /// </summary>
        private readonly IPrintoutFilePathProvider filePathProvider;
        private readonly string fileId;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        public InstrumentBasedPdfGenerator(string fileId, IPrintoutFilePathProvider filePathProvider, Lazy<ISelectionSupport> selectionSupport)
        {
            this.filePathProvider = filePathProvider;
            this.fileId = fileId;
            this.selectionSupport = selectionSupport;
        }

        public byte[] GeneratePdf(string reportLocale, object reportParameter, PdfGenerationParameters parameters)
        {
            var instruments = selectionSupport.Value.Instruments;
            // The null-conditional chains let an empty side pass null style, fitting level and
            // family name to the provider.
            var leftFilePath = filePathProvider?.GetPrintoutFilePath(fileId, reportLocale,
                instruments?.Left?.InstrumentId?.Style(), instruments?.Left?.InstrumentId?.FittingLevel(), instruments?.Left?.Family?.Name);
            var rightFilePath = filePathProvider?.GetPrintoutFilePath(fileId, reportLocale,
                instruments?.Right?.InstrumentId?.Style(), instruments?.Right?.InstrumentId?.FittingLevel(), instruments?.Right?.Family?.Name);

            var leftPdf = Load(leftFilePath);
            // With no selection at all, both sides compare as null and therefore equal, so the
            // left result is returned, which may be null. Equal style and fitting level also skip
            // the right file when only the family names differ.
            if (SameInstruments(instruments) || leftFilePath == rightFilePath)
                return leftPdf;

            var rightPdf = Load(rightFilePath);
            // If one side has no file, the other is returned alone; if neither exists this yields
            // null.
            if (leftPdf == null)
                return rightPdf;

            if (rightPdf == null)
                return leftPdf;

            var ms = new MemoryStream();
            using (var resultPdf = new PdfDocument())
            {
                // Each byte array is parsed as a PDF and its pages are appended in left-then-right
                // order; the bytes are read from ms only after the combined document is saved and
                // disposed.
                resultPdf.Append(new PdfLoadedDocument(leftPdf));
                resultPdf.Append(new PdfLoadedDocument(rightPdf));
                resultPdf.Save(ms);
            }

            return ms.ToArray();
        }

        public bool IsAvailable(string reportLocale)
        {
            var instruments = selectionSupport.Value.Instruments;
            // Neither side is selected, so the provider is not asked for paths.
            if (instruments?.Left == null && instruments?.Right == null)
                return false;

            var leftFilePath = filePathProvider?.GetPrintoutFilePath(fileId, reportLocale,
                instruments?.Left?.InstrumentId?.Style(), instruments?.Left?.InstrumentId?.FittingLevel(), instruments?.Left?.Family?.Name);
            var rightFilePath = filePathProvider?.GetPrintoutFilePath(fileId, reportLocale,
                instruments?.Right?.InstrumentId?.Style(), instruments?.Right?.InstrumentId?.FittingLevel(), instruments?.Right?.Family?.Name);

            return File.Exists(leftFilePath) || File.Exists(rightFilePath);
        }

        private byte[] Load(string path)
        {
            // A null or nonexistent path yields null. A read error is logged and rethrown.
            if (!File.Exists(path))
                return null;

            try
            {
                return File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                e.Logger<InstrumentBasedPdfGenerator>().Error(e.Message);
                throw;
            }
        }

        private static bool SameInstruments(ObservableSideable<InstrumentSelectionManager.InstrumentKey> instruments)
        {
            // Only style and fitting level are compared, not family name. A side without an
            // InstrumentId contributes nulls.
            return instruments?.Left?.InstrumentId?.Style() == instruments?.Right?.InstrumentId?.Style() &&
                   instruments?.Left?.InstrumentId?.FittingLevel() == instruments?.Right?.InstrumentId?.FittingLevel();
        }
    }
}
