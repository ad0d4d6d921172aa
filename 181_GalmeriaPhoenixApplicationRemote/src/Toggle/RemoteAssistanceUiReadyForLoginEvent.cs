/*
 * Event type with no data.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

public class RemoteAssistanceUiReadyForLoginEvent: PhoenixEvent<RemoteAssistanceUiReadyForLoginEvent>
{
}
