namespace Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;

/// <summary>
/// The feature and events group the current events belong to.
/// </summary>
public interface IModuleIdentifyState
{
    string FeatureKey { get; }

    string EventsGroupKey { get; }
}

/// <summary>
/// The current module identification; a subscriber first gets the current state, then every change.
/// </summary>
public interface IModuleIdentifyStateTracker : IObservable<IModuleIdentifyState>
{
    IModuleIdentifyState CurrentState { get; }
}
