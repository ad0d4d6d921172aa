using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport;

/// <summary>
/// Program rows per side (written from its callers in FastDataViewReportViewModel).
/// </summary>
public class FastDataViewReportPrograms : Sideable<FastDataViewReportProgram>
{
}
