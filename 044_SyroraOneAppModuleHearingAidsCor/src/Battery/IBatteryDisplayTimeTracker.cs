using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery;

/// <summary>
/// Battery time left per side as shown to the user: estimated pessimistically and rounded to the display steps.
/// </summary>
public interface IBatteryDisplayTimeTracker : IObservable<HiData<TimeSpan?>>
{
    bool IsSupported();
}
