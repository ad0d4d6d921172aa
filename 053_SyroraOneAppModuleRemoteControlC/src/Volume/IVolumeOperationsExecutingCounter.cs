using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Counts the volume operations the app is running; publishes the count.
/// </summary>
public interface IVolumeOperationsExecutingCounter : IObservable<int>
{
    void SetExecution(bool isExecuting);
}
