/*
 * Carries no data; its type alone asks for the remote microphone to stop.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed record DisableRemoteMicRequest : RequestData;
