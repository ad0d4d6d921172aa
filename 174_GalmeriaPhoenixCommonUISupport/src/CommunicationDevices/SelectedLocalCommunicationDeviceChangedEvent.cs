/*
 * Event carrying the communication device that became the selected local device.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices
{
    public class SelectedLocalCommunicationDeviceChangedEvent : PhoenixEvent<SelectedLocalCommunicationDeviceChangedEvent>
    {
        public CommunicationMediumData SelectedDevice { get; set; }
    }
}
