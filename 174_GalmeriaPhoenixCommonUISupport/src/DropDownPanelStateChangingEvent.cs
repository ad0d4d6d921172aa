/*
 * Event type carrying the expanded state the drop-down panel is about to take.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class DropDownPanelStateChangingEvent : PhoenixEvent<DropDownPanelStateChangingEvent>
    {
        public bool NewExpandedState { get; set; }
    }
}
