/*
 * Event payload reporting whether the named active view may be deactivated, and which states to
 * enter.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

public class CanDeactivateActiveViewResultEvent : PhoenixEvent<CanDeactivateActiveViewResultEvent>
{
	public bool CanDeactivateView { get; set; }

	public string ActiveViewName { get; set; }


	public string[] StatesToEnter { get; set; }
}
