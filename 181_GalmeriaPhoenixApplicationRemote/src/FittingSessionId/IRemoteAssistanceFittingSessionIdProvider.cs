/*
 * Supplies the current fitting session ID, which the cloud status module compares with event
 * session IDs.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;

public interface IRemoteAssistanceFittingSessionIdProvider
{
    string FittingSessionId { get; }
}
