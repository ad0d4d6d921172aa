/*
 * Exposes an observable stream of HiData-wrapped flags showing whether sound control data has
 * loaded.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

public interface ISoundControlLoadedTracker
{
    IObservable<HiData<bool>> DataLoadedStream { get; }
}
