/*
 * Binds instrument connection states to a sound control's sliders; disposing the returned handle
 * ends the updates.
 */
using System;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public interface IVolumeSliderStateMonitor
{
    IDisposable SubscribeSliderStateChanges(SoundControlBindable soundControlBindable);
}
