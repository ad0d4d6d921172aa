/*
 * Payload-free event type signalling that the drop-down panel's default view was displayed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class DropDownPanelDefaultViewDisplayedEvent : PhoenixEvent<DropDownPanelDefaultViewDisplayedEvent>
    {
        
    }
}
