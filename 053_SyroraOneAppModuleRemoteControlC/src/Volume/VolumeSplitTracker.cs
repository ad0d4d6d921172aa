using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Whether left and right volume are controlled apart. The user's choice is kept in the app preferences; a split
/// the app forces (persist false) changes the state only.
/// </summary>
internal sealed class VolumeSplitTracker : IVolumeSplitTracker, IVolumeSplitSetter
{
    private const string VolumeSplitSettings = "RemoteControl_VolumeSplit";

    private readonly IPreferencesWrapper _preferences;
    private readonly BehaviorSubject<bool> _isSplit;

    public VolumeSplitTracker(IPreferencesWrapper preferences)
    {
        _preferences = preferences;
        _isSplit = new BehaviorSubject<bool>(preferences.Get(VolumeSplitSettings, false));
    }

    public bool IsSplit => _isSplit.Value;

    public IObservable<bool> IsSplitChangedObservable => _isSplit.DistinctUntilChanged();

    public Task SetValue(bool isSplit, bool persist)
    {
        if (persist)
        {
            _preferences.Set(VolumeSplitSettings, isSplit);
        }

        _isSplit.OnNext(isSplit);
        return Task.CompletedTask;
    }
}
