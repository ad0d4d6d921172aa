using System.Drawing.Printing;

namespace Galmeria.Phoenix.CommonUI.Reports;

/// <summary>
/// Can be used to create printer settings.
/// </summary>
public interface IPrinterSettingsFactory
{
    /// <summary>
    /// Creates printer settings which contains information about default printer.
    /// </summary>
    PrinterSettings Create();
}
