/*
 * Event payload naming a view that was deactivated and its region; the parameterless constructor
 * leaves both names null.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

public class ViewDeactivatedEvent : PhoenixEvent<ViewDeactivatedEvent>
{
	public ViewDeactivatedEvent()
	{
	}

	public ViewDeactivatedEvent(string viewName, string regionName)
	{
		ViewName = viewName;
		RegionName = regionName;
	}

	public string ViewName { get; private set; }

	public string RegionName { get; private set; }
}
