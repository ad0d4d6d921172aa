using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

/// <summary>
/// Whether the instruments' sound booster is on, starting with the state they reported last.
/// </summary>
internal sealed class SoundBoosterTracker : ISoundBoosterTracker
{
    private readonly ISoundBoosterManager _soundBoosterManager;

    public SoundBoosterTracker(ISoundBoosterManager soundBoosterManager)
    {
        _soundBoosterManager = soundBoosterManager;
    }

    public IObservable<bool> SoundBoosterChangedObservable =>
        Observable.Defer(() => _soundBoosterManager.BoosterEnabledStream.StartWith(_soundBoosterManager.CurrentState)).DistinctUntilChanged();
}
