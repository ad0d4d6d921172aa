using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Detect/Connect has no conflicts anymore.
/// </summary>
public class ConnectionConflictsResolvedEvent : PhoenixEvent<ConnectionConflictsResolvedEvent>
{
    /// <summary>
    /// The ID of fitting session that was running at the time the conflict appeared.
    /// </summary>
    public string FittingSessionId { get; set; }
}
