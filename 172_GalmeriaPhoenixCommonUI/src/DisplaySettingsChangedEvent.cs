namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// This event is raised when the work area dimensions of the main display have changed.
/// </summary>
public class DisplaySettingsChangedEvent : PhoenixEvent<DisplaySettingsChangedEvent>
{
}
