using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Whether left and right volume are controlled apart.
/// </summary>
public interface IVolumeSplitTracker
{
    bool IsSplit { get; }

    IObservable<bool> IsSplitChangedObservable { get; }
}
