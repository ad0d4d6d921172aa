/*
 * Carries no data; its type alone asks for a refresh of the watch app state.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed record RefreshWatchAppStateRequest : RequestData;
