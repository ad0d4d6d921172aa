using Galmeria.Phoenix.CommonUI.Support.FileFormat;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration;

/// <summary>
/// Creates PdfTasks (used for reports and printouts).
/// </summary>
public interface IPdfTaskGenerator
{
    /// <summary>
    /// Generates a pdf for a printout or report and returns the task
    /// </summary>
    /// <param name="reportId">The id of the report/printout.</param>
    PdfGenerationTask CreateGenerationTask(PrintoutId reportId);
}
