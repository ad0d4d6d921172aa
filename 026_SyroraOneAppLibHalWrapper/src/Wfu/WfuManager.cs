/*
 * Runs a firmware update for the left and right sides through the command executor, switching the
 * session into WFU mode for the call and back to interactive mode afterwards. Each call gets its
 * own state subject, whose items are forwarded to a manager-wide subject, and the last state seen
 * for each side becomes the call's result. Progress, status and error streams come straight from
 * the HAL update events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu;

internal sealed class WfuManager : IWfuManager
{
    private readonly IHiCommandExecutor commandExecutor;
    /// <summary>
    /// Created once per manager; every update forwards the states it sees into this subject.
    /// </summary>
    private readonly ISubject<UpdateState> _updateStateSubject;
    private readonly ISessionManager sessionManager;
    private readonly IHalDeviceUpdateEvents updateEvents;

    public WfuManager(IHiCommandExecutor commandExecutor, ISessionManager sessionManager, IHalDeviceUpdateEvents updateEvents)
    {
        this.commandExecutor = commandExecutor;
        this.sessionManager = sessionManager;
        this.updateEvents = updateEvents;
        _updateStateSubject = new Subject<UpdateState>();
    }

    public IObservable<UpdateState> UpdateStateObservable => _updateStateSubject;
    public IObservable<UpdateProgressInfo> UpdateProgressObservable => updateEvents.UpdateProgress;
    public IObservable<UpdateStatusInfo> UpdateStatusObservable => updateEvents.UpdateStatus;
    public IObservable<UpdateErrorInfo> UpdateErrorObservable => updateEvents.UpdateErrorInfo;

    public async Task<UpdateResults> UpdateHiAsync(IEnumerable<FirmwareUpdatePackage> updateDataCollection)
    {
        // The switch to WFU mode sits outside the try, so if it throws, the finally block does not
        // run and no mode change back to interactive is attempted.
        await sessionManager.SetSessionModeAsync(new WfuSessionMode());

        try
        {
            ISubject<UpdateState> callStateSubject = new Subject<UpdateState>();
            using var forwarding = callStateSubject.Subscribe(s => _updateStateSubject.OnNext(s));

            // Both last-state tasks subscribe before the command starts because a plain Subject
            // does not replay, so any state emitted earlier would be missed. LastOrDefaultAsync
            // yields the default value for a side that emits nothing.
            var lastLeftUpdateStateTask = callStateSubject.Where(s => s.Side == Side.Left).LastOrDefaultAsync().ToTask();
            var lastRightUpdateStateTask = callStateSubject.Where(s => s.Side == Side.Right).LastOrDefaultAsync().ToTask();


            // ToHalUpdatePackages runs here, inside the try, so a duplicate serial number throws
            // before the command executes and interactive mode is still restored.
            var d = new WfuCommandParameter(callStateSubject, updateDataCollection.ToHalUpdatePackages());
            await commandExecutor.ExecuteAsync<IWfuCommand, WfuCommandParameter>(d);

            // Complete the update state subject given the command has completed.
            callStateSubject.OnCompleted();
            // These tasks finish only after the OnCompleted call above. If ExecuteAsync throws,
            // the subject is never completed and the tasks are never awaited.
            var finalLeftState = await lastLeftUpdateStateTask;
            var finalRightState = await lastRightUpdateStateTask;

            return new UpdateResults(finalLeftState, finalRightState);
        }
        finally
        {
            // Interactive mode is restored whether the command succeeds or throws.
            await sessionManager.SetSessionModeAsync(new InteractiveSessionMode());
        }
    }
}
