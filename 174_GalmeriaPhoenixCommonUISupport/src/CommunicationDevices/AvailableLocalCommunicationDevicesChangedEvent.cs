/*
 * Event carrying the current set of local communication devices; LocalProgrammingDevicesSelection
 * re-evaluates the selected device when it arrives.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;
public class AvailableLocalCommunicationDevicesChangedEvent : PhoenixEvent<AvailableLocalCommunicationDevicesChangedEvent>
{
    public IEnumerable<CommunicationMediumData> AvailableDevices { get; set; }
}
