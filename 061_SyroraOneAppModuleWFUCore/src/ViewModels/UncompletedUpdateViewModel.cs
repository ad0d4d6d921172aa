/*
 * Shown when a hearing instrument reports an update that did not finish, this view model reads the
 * session state once, at construction, to record which sides have an unfinished firmware update.
 * It offers back and continue commands that move the flow backwards or forwards.
 */
using HiStatus = Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// View model for uncompleted update.
/// </summary>
public sealed class UncompletedUpdateViewModel : ReactiveObject, IContainBackButton
{
    public UncompletedUpdateViewModel(IWfuFlow flow, ISessionStateTracker sessionStateTracker)
    {
        var currentTrackerState = sessionStateTracker.CurrentState;

        // The null-conditional call gives null when a side has no connection status, so each flag
        // is true, false or null.
        var isFwUpdateUnfinishedLeft = currentTrackerState.LeftConnectionStatus?.Is<HiStatus.FwUpdateUnfinished>();
        var isFwUpdateUnfinishedRight = currentTrackerState.RightConnectionStatus?.Is<HiStatus.FwUpdateUnfinished>();
        // Item1 is the left side and Item2 the right, so a left side that is unfinished and a
        // right side with no status gives (true, null).
        UncompletedUpdateSide = new(isFwUpdateUnfinishedLeft, isFwUpdateUnfinishedRight);

        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
        OkOrContinueCommand = ReactiveCommand.CreateFromTask(flow.GoNextAsync);
    }

    public ICommand GoBackCommand { get; }
    public ICommand OkOrContinueCommand { get; }

    [Reactive]
    public Tuple<bool?, bool?> UncompletedUpdateSide { get; set; }
}
