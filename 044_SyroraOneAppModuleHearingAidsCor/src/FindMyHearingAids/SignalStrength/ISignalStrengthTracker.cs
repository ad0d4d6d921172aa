using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.SignalStrength;

/// <summary>
/// Signal strength (RSSI) of each hearing aid while searching for it.
/// </summary>
public interface ISignalStrengthTracker : IObservable<HiData<int?>>
{
}
