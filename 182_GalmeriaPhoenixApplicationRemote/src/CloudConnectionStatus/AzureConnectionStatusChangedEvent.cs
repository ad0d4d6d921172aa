/*
 * Event payload announcing a change of the PC-to-cloud connection, carrying the newly reached
 * AzureConnectionStatus.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;

public class AzureConnectionStatusChangedEvent : PhoenixEvent<AzureConnectionStatusChangedEvent>
{
    public AzureConnectionStatus NewAzureConnectionStatus { get; set; }
}
