using System;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;

/// <summary>
/// The volume source the slider controls now (main, tinnitus or streaming).
/// </summary>
public interface IVolumeSourceTracker : IObservable<VolumeSource>
{
    VolumeSource Current { get; }
}
