/*
 * Supplies the export file filter and an export title that depends on the export mode.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IExportClientSupport
{
    string ExportFileFilter { get; }

    string ExportClientsTitle(ExportClientsMode mode);
}
