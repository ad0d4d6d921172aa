using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.SignalStrength;

public partial class SignalStrengthTracker
{
    /// <summary>
    /// The instruments report no RSSI on their own: it is read from the provider once a second while subscribed,
    /// one reading after the other.
    /// </summary>
    private static readonly TimeSpan PollingInterval = TimeSpan.FromSeconds(1);

    private IObservable<HiData<int?>> GetHiDataObservable() =>
        Observable.Timer(TimeSpan.Zero, PollingInterval)
            .Select(_ => Observable.FromAsync(_rssiProvider.GetRssiAsync))
            .Concat();
}
