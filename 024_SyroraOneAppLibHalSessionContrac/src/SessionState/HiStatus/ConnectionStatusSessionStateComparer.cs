/*
 * Treats two session states as equal when each side's connection status has the same type,
 * ignoring the data inside those statuses.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public sealed class ConnectionStatusSessionStateComparer : IEqualityComparer<ISessionState>
{
    public bool Equals(ISessionState? previous, ISessionState? current)
    {
        // A DisconnectedStatus with one error message equals one with another; a null status, or a
        // null state, matches only another null.
        return previous?.LeftConnectionStatus?.GetType() == current?.LeftConnectionStatus?.GetType() &&
               previous?.RightConnectionStatus?.GetType() == current?.RightConnectionStatus?.GetType();
    }

    public int GetHashCode(ISessionState obj)
    {
        return obj.GetHashCode();
    }
}
