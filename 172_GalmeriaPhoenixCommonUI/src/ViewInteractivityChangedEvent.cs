using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// A view became interactive or stopped being interactive (e.g. while the application blocks it).
/// </summary>
public class ViewInteractivityChangedEvent : PhoenixEvent<ViewInteractivityChangedEvent>
{
	public ViewInteractivityChangedEvent()
	{
	}

	public ViewInteractivityChangedEvent(string viewName, bool isInteractive)
	{
		ViewName = viewName;
		IsInteractive = isInteractive;
	}

	public string ViewName { get; private set; }

	public bool IsInteractive { get; private set; }
}
