/*
 * Published when a view collection's selected panel changes; ToolName is null when none is
 * selected.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
	public class ViewCollectionItemSelectionChangedEvent : PhoenixEvent<ViewCollectionItemSelectionChangedEvent>
	{
		public string ToolName { get; set; }

		public string ParentViewName { get; set; }
	}
}
