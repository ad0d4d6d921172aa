/*
 * Event payload announcing a change of the hearing instrument app's cloud connection, carrying the
 * new PhoneConnectionStatus.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.CloudConnectionStatus;

public class PhoneConnectionStatusChangedEvent : PhoenixEvent<PhoneConnectionStatusChangedEvent>
{
    public PhoneConnectionStatus NewPhoneConnectionStatus { get; set; }
}
