/*
 * Starts firmware updates for hearing instruments from a set of packages, returns per-side
 * results, and exposes observable streams of state, progress, status and error.
 */
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;

namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts;

public interface IWfuManager
{
    IObservable<UpdateState> UpdateStateObservable { get; }
    IObservable<UpdateProgressInfo> UpdateProgressObservable { get; }
    IObservable<UpdateStatusInfo> UpdateStatusObservable { get; }
    IObservable<UpdateErrorInfo> UpdateErrorObservable { get; }
    Task<UpdateResults> UpdateHiAsync(IEnumerable<FirmwareUpdatePackage> updateDataCollection);
}
