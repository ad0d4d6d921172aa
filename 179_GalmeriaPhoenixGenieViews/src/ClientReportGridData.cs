/*
 * A hierarchical UI data node that also carries a separate node of headers.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews;

public class ClientReportGridData : HierarchicalUIData
{
	public HierarchicalUIData Headers { get; set; }
}
