/*
 * After an update session ends, cleans up each side whose final state is Succeed. It resets that
 * side's availability in the tracker and the data holder, removes the fitting data backup, and
 * deletes the stored update data. Both sides run concurrently as fire-and-forget work, so
 * ResetUpdateSession returns before cleanup finishes.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;

namespace Syrora.OneApp.Module.WFU.Core.UpdateDataCache;

public sealed class UpdateSessionCleaner : IUpdateSessionCleaner
{
    private readonly IUpdateAvailabilityTracker _availabilityTracker;
    private readonly IFittingDataBackupRepository _fittingDataBackupRepository;
    private readonly IUpdateDataRepository _updateDataRepository;
    private readonly IUpdateAvailabilityDataHolder _availabilityDataHolder;

    public UpdateSessionCleaner(IFittingDataBackupRepository fittingDataBackupRepository,
        IUpdateDataRepository updateDataRepository, IUpdateAvailabilityTracker availabilityTracker,
        IUpdateAvailabilityDataHolder availabilityDataHolder)
    {
        _availabilityTracker = availabilityTracker;
        _fittingDataBackupRepository = fittingDataBackupRepository;
        _updateDataRepository = updateDataRepository;
        _availabilityDataHolder = availabilityDataHolder;
    }

    public void ResetUpdateSession(UpdateResults updateResults)
    {
        // Subscribes without handlers. Each side's task is built to finish with a value even when
        // its cleanup fails, so WhenAll completes.
        Observable.FromAsync(_ => Task.WhenAll(ClearDataForHi(updateResults.Left, ResetLeftAvailabilityData),
                ClearDataForHi(updateResults.Right, ResetRightAvailabilityData)))
            .Subscribe();
    }

    private Task<Unit> ClearDataForHi(UpdateState finalState, Action resetData)
    {
        return Observable.Return(finalState)
            .WithValue()
            .Where(result => result is { Step: HiUpdateStep.Succeed })
            .Do(_ => resetData())
            .DoAsync(ClearData)
            .Select(_ => Unit.Default)
            .OnErrorResumeNext(Observable.Return(Unit.Default))
            .ToTask();
    }

    /// <summary>
    /// Both removals are keyed by the serial number, and the backup removal also needs the update
    /// token. Only the update-data removal's task is returned.
    /// </summary>
    private Task ClearData(UpdateState successData)
    {
        _fittingDataBackupRepository.TryRemoveFittingDataBackup(
            successData.SerialNumber, successData.UpdateToken);
        return  _updateDataRepository.RemoveUpdateDataAsync(successData.SerialNumber);
    }

    /// <summary>
    /// Makes the left side read false in the tracker without a network check and drops its cached
    /// package data.
    /// </summary>
    private void ResetLeftAvailabilityData()
    {
        _availabilityTracker.ResetLeft();
        _availabilityDataHolder.ClearLeftData();
    }

    private void ResetRightAvailabilityData()
    {
        _availabilityTracker.ResetRight();
        _availabilityDataHolder.ClearRightData();
    }
}
