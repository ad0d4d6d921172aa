/*
 * Empty request record derived from RequestData that adds no members of its own.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.AppState;

public sealed record RefreshWatchAppStateRequest : RequestData
{
}
