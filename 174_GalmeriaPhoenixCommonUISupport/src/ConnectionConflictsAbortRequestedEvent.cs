using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Abort has been requested from the "Lost connection" dialog.
/// </summary>
public class ConnectionConflictsAbortRequestedEvent : PhoenixEvent<ConnectionConflictsAbortRequestedEvent>
{
}
