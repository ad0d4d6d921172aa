using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;

namespace Syrora.OneApp.Lib.LogPoints.Core.ModuleIdentification;

// This is internal to ensure only this module can communicate with the change notifier and the identification state is not
// mutable outside this module
internal sealed class ModuleIdentifyStateTracker : IModuleIdentifyStateTracker, IModuleIdentifyChangeNotifier
{
    private readonly ISubject<IModuleIdentifyState> _identifyStateSubject = new Subject<IModuleIdentifyState>();
    /// <summary>
    /// Starts as Unknown with a fresh random events group key, so the first subscriber always
    /// receives a state even before any notification.
    /// </summary>
    private IModuleIdentifyState _identifyState = new ModuleIdentifyState(GodzillaModulesKey.Unknown.ToString(), Guid.NewGuid().ToString());

    public IModuleIdentifyState CurrentState
    {
        get => _identifyState;
        private set
        {
            if (_identifyState != value)
            {
                // Assigned before OnNext so an observer reading CurrentState inside its callback
                // sees the new value.
                _identifyState = value;
                _identifyStateSubject.OnNext(_identifyState);
            }
        }
    }

    // This ensures always having a "current state" when an observer subscribes (behaves like a BehaviorSubject)
    public IDisposable Subscribe(IObserver<IModuleIdentifyState> observer) =>
        Observable.Concat(
                Observable.Return(_identifyState),
                _identifyStateSubject.AsObservable())
            .Subscribe(observer);

    /// <summary>
    /// Every call builds a new state object; keys are passed through unchecked.
    /// </summary>
    public void NotifyModuleIdentifyChange(string featureKey, string eventsGroupKey) =>
        CurrentState = new ModuleIdentifyState(featureKey, eventsGroupKey);
}
