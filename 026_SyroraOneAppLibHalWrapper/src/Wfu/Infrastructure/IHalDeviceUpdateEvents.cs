using System;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;

/// <summary>
/// This interface provides HAL bus update events facilities to entire WFU portion
/// </summary>
internal interface IHalDeviceUpdateEvents
{
    /// <summary>
    /// Event notification for update progress
    /// </summary>
    public IObservable<UpdateProgressInfo> UpdateProgress { get; }

    /// <summary>
    /// Event notification for update status change
    /// </summary>
    public IObservable<UpdateStatusInfo> UpdateStatus { get; }

    /// <summary>
    /// Event notification for update error
    /// </summary>
    public IObservable<UpdateErrorInfo> UpdateErrorInfo { get; }
}
