using System.Drawing.Printing;

namespace Galmeria.Phoenix.CommonUI.Reports;

/// <summary>
/// Exposes printer configuration.
/// Should be singleton.
/// </summary>
public interface IPrinterConfig
{
    /// <summary>
    /// Retrieves paper size from the default printer.
    /// </summary>
    PaperSize GetDefaultPrinterPaperSize();
}
