/*
 * Exposes the sound booster's on/off state as an observable boolean stream.
 */
using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

public interface ISoundBoosterTracker
{
    IObservable<bool> SoundBoosterChangedObservable { get; }
}
