/*
 * Event carrying the newly selected communication medium, published by the communication devices
 * provider.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class SelectedCommunicationDeviceChangedEvent : PhoenixEvent<SelectedCommunicationDeviceChangedEvent>
    {
        public CommunicationMediumData SelectedDevice { get; set; }
    }
}
