/*
 * One report program: its graph view name, plus its gain and compression ratio grids.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientReport;

public class ClientReportProgram : HierarchicalUIData
{
	public string GraphViewName { get; set; }
	public ClientReportGridData Gain { get; set; }
	public ClientReportGridData CompressionRatio { get; set; }
}
