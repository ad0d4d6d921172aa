/*
 * Event reporting remote assistance being switched on or off; IsRemoteAssistanceOff is true when
 * off.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController
{
    public class RemoteAssistanceOnOffChangedEvent : PhoenixEvent<RemoteAssistanceOnOffChangedEvent> 
    {
        public bool IsRemoteAssistanceOff { get; set; }
    }
}
