/*
 * Event type carrying whether the drop-down panel is now expanded after a state change.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class DropDownPanelStateChangedEvent : PhoenixEvent<DropDownPanelStateChangedEvent>
    {
        public bool IsDropDownPanelExpanded { get; set; }
    }
}
