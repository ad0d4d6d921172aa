/*
 * An empty event type deriving from PhoenixEvent, carrying no data beyond its type.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

public class ApplicationShutdownEvent : PhoenixEvent<ApplicationShutdownEvent>
{
}
