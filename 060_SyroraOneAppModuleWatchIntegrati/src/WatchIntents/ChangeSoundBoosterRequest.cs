/*
 * Carries the watch's sound booster on or off choice to its handler.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed record ChangeSoundBoosterRequest(bool IsEnabled) : RequestData;
