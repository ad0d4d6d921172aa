/*
 * Extends Sideable of report programs with switches for basic program info, numbers and graphs.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientReport;

public class ClientReportPrograms : Sideable<ClientReportProgram>
{
	public bool ShowBasicProgramInfo { get; set; }
	public bool ShowNumbers { get; set; }
	public bool ShowGraphs { get; set; }
}
