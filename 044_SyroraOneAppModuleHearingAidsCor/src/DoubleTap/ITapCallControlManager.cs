/*
 * Contract for the tap call-control setting: its enabled state as a stream and as a snapshot
 * wrapped in HiData, a support check, a cancellable setter returning a bool, and a refresh.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;

public interface ITapCallControlManager
{
    IObservable<HiData<bool?>> TapCallEnabledStream { get; }

    HiData<bool?> GetTapCallEnabled();

    Task<bool> GetIsSupportedAsync();

    Task<bool> SetTapCallEnabled(bool isEnabled, CancellationToken cancellationToken);

    void Refresh();
}
