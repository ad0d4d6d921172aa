/*
 * Reads the paper size of the default printer from settings objects created by an injected
 * factory. Reading the page settings of a missing or invalid printer raises an
 * InvalidPrinterException. That case is logged as a warning and yields null, so callers must
 * handle a null paper size.
 */
using System;
using System.Drawing.Printing;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using ILoggable = Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// Implements functions regarding the printer settings.
    /// </summary>
    [Export(typeof(IPrinterConfig), IsSingleton = false)]
    public class PrinterConfig : IPrinterConfig, ILoggable
    {
        private readonly Lazy<IPrinterSettingsFactory> printerSettingsFactory;
        private readonly Lazy<ILogging<PrinterConfig>> logging;

        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public PrinterConfig(Lazy<IPrinterSettingsFactory> printerSettingsFactory, [Instance(IsOptional = true)] Lazy<ILogging<PrinterConfig>> logging = null)
        {
            this.printerSettingsFactory = printerSettingsFactory;
            this.logging = logging;
        }

        public PaperSize GetDefaultPrinterPaperSize()
        {
            PaperSize paperSize = null;
            // New settings are requested on each call, so changes to the default printer are seen
            // by later calls.
            var printerSettings = printerSettingsFactory.Value.Create();

            try
            {
                paperSize = printerSettings.DefaultPageSettings.PaperSize;
            }
            catch (InvalidPrinterException)
            {
                // The printer name is included in the warning to identify which printer failed.
                this.Log().Warn($"Failed to retrieve the paper size for the default printer \"{printerSettings?.PrinterName}\"");
            }

            return paperSize;
        }

    }
}
