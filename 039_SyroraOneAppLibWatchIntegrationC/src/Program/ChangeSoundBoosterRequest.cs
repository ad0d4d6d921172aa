/*
 * Request data carrying the desired on or off state of the sound booster.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

public sealed record ChangeSoundBoosterRequest(bool IsEnabled) : RequestData;
