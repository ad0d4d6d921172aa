/*
 * Event payload describing a view about to be activated: its name, its target region and whether
 * it opens as a popup.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

public class BeforeNewViewActivatedEvent : PhoenixEvent<BeforeNewViewActivatedEvent>
{
	/// <summary>
	/// Leaves every property null or false, since the setters are private.
	/// </summary>
	public BeforeNewViewActivatedEvent()
	{
	}
	public BeforeNewViewActivatedEvent(string  viewName,  string targetRegion, bool isPopup)
	{
		ViewName = viewName;
		TargetRegion = targetRegion;
		IsPopupView = isPopup;
	}
	public string ViewName { get; private set; }

	public string TargetRegion { get; private set; }

	public bool IsPopupView { get; private set; }
}
