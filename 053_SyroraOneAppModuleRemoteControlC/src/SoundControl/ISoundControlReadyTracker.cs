using System;
using System.Reactive;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

/// <summary>
/// Tells when the app is ready for sound control (session up, app unlocked).
/// </summary>
public interface ISoundControlReadyTracker
{
    IObservable<Unit> AppReadyObservable { get; }
}
