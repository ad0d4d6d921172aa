using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;

namespace Syrora.OneApp.Lib.LogPoints.Core.ModuleIdentification;

/// <summary>
/// The feature and events group the current events belong to.
/// </summary>
internal sealed record ModuleIdentifyState(string FeatureKey, string EventsGroupKey) : IModuleIdentifyState;
