/*
 * Reads, sets and reports availability of volume persistence, delegating each operation to the
 * persistency manager. A successful change made through SetEnabled is also logged as an
 * App-triggered event through the persistency logger. Reads take the first value of the
 * persistency stream rather than caching state.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingAids.Core.HIVolumePersistency;

public sealed class HIVolumePersistencyStatusController : IHIVolumePersistencyStatusController
{
    private readonly IVolumePersistencyManager _volumePersistencyManager;
    private readonly IAppLogger<HIVolumePersistencyStatusController> _appLogger;
    private readonly IHIVolumePersistencyLogger _hiVolumePersistencyLogger;
    
    public HIVolumePersistencyStatusController(IVolumePersistencyManager volumePersistencyManager,
        IAppLogger<HIVolumePersistencyStatusController> appLogger, IHIVolumePersistencyLogger hiVolumePersistencyLogger)
    {
        _volumePersistencyManager = volumePersistencyManager;
        _appLogger = appLogger;
        _hiVolumePersistencyLogger = hiVolumePersistencyLogger;
    }
    
    /// <summary>
    /// FirstAsync completes with the stream's next or replayed value. The task waits until one
    /// arrives, and it faults if the stream completes empty.
    /// </summary>
    public Task<bool> IsEnabled() =>
        _volumePersistencyManager.PersistencyStream.FirstAsync().ToTask();
    
    /// <summary>
    /// The caller's token is passed straight to the manager. The debug line is written whether or
    /// not the change succeeded.
    /// </summary>
    public async Task<bool> SetEnabled(bool status, CancellationToken token)
    {
        var succeed = await _volumePersistencyManager.SetVolumePersistenceAsync(status, token);
        
        // Only a confirmed change is logged, so a failed attempt leaves no persistence-changed
        // event.
        if (succeed)
            _hiVolumePersistencyLogger.SendLog(status, PersistentVolumeControlChangedTriggeredBy.App);
        
        _appLogger.Debug("Setting PVC state: {Status} with succeed: {Succeed}", status, succeed);
        
        return succeed;
    }

    public bool IsAvailable() =>
        _volumePersistencyManager.IsHiPersistenceAvailable();
}
