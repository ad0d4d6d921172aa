using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    /// <summary>
    /// Carries no data; only its type is used.
    /// </summary>
    public class RemoteAssistanceSessionFinalizationRequestedEvent : PhoenixEvent<RemoteAssistanceSessionFinalizationRequestedEvent>
    { }
}
