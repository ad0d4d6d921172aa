using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport;

/// <summary>
/// One program's rows for one side of the report (written from its callers in FastDataViewReportViewModel).
/// </summary>
public class FastDataViewReportProgram : HierarchicalUIData
{
	public string GraphViewName { get; set; }
}
