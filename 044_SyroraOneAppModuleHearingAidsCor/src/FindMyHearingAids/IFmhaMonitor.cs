/*
 * Exposes separate observable streams of nullable HiDetails for the left side and the right side.
 */
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

public interface IFmhaMonitor
{
    IObservable<HiDetails?> LeftHiStatusChange { get; }

    IObservable<HiDetails?> RightHiStatusChange { get; }
}
