/*
 * Disposable monitor that exposes sound control status as a SoundControlBindable.
 */
using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl
{
    public interface ISoundControlStatusMonitor : IDisposable
    {
        SoundControlBindable SoundControlBindable { get; }
    }
}
