using System.Drawing.Printing;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// A factory to create settings for the default printer.
    /// </summary>
    [Export(typeof(IPrinterSettingsFactory), IsSingleton = false)]
    public class PrinterSettingsFactory : IPrinterSettingsFactory
    {
        public PrinterSettings Create()
        {
            // A new PrinterSettings starts out pointing at the system default printer.
            return new PrinterSettings();
        }
    }
}
