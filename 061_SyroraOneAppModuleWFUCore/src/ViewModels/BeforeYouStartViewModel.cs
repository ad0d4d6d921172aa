/*
 * Screen model for the step before a firmware update starts. It keeps CanProceed up to date by
 * combining app message changes with the hearing aid session state and passing each pair to
 * IsAbleToProceed, with results delivered on the main thread. Proceed moves the flow forward,
 * while postponing marks the shared flow context as abandoned before going back. Dispose ends the
 * CanProceed subscription.
 */
using HiStatus = Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

public sealed class BeforeYouStartViewModel : ReactiveObject, IContainBackButton, IContainAlertBar, IDisposable
{
    private readonly IWfuFlow _wfuFlow;
    private readonly IDisposable? _statesSubscription;

    public BeforeYouStartViewModel(IWfuFlow wfuFlow, IAlertBarViewModelBuilder alertBarViewModelBuilder, IAppMessagingCenter appMessagingCenter, ISessionStateTracker sessionStateTracker)
    {
        _wfuFlow = wfuFlow;

        // CombineLatest emits only after both the message change set and the session tracker have
        // produced a value, so CanProceed stays false until then; the messages themselves are read
        // again from the messaging center inside IsAbleToProceed.
        _statesSubscription = appMessagingCenter.AllMessages.Connect()
            .CombineLatest(sessionStateTracker, (_, sessionState) => sessionState)
            .Select(sessionState => IsAbleToProceed(sessionState, appMessagingCenter, wfuFlow.Context))
            .ToPropertyEx(this, vm => vm.CanProceed, deferSubscription: false, scheduler: RxApp.MainThreadScheduler);

        ProceedCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
        PostponeUpdateCommand = ReactiveCommand.CreateFromTask(PostponeUpdate);
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
        
        AlertBarViewModel = alertBarViewModelBuilder
            .WithCustomPriorities(AlertPriorities.WfuPriorities)
            .Build();
    }

    public ICommand ProceedCommand { get; }

    public ICommand PostponeUpdateCommand { get; }

    public ICommand GoBackCommand { get; }

    public IAlertBarViewModel AlertBarViewModel { get; }

    public void Dispose()
    {
        _statesSubscription?.Dispose();
    }
    
    /// <summary>
    /// Gets a value indicating whether the user can proceed with the update, i.e.
    /// there are no blocking alerts etc.
    /// </summary>
    [ObservableAsProperty]
    public bool CanProceed { get; set; }

    /// <summary>
    /// Setting AbandonRequested before GoBackAsync is what separates postponing from the plain back
    /// command, which leaves the flag untouched.
    /// </summary>
    private Task PostponeUpdate()
    {
        _wfuFlow.Context.AbandonRequested = true;
        return _wfuFlow.GoBackAsync();
    }

    /// <summary>
    /// Checks run in a fixed order: any mute warning blocks, even during a recovery; next, a
    /// recovery or a wrong-side message allows proceeding regardless of connections.
    /// </summary>
    private static bool IsAbleToProceed(ISessionState sessionState, IAppMessagingCenter messagingCenter, WfuFlowContext context)
    {
        var anyMuteWarningActive = messagingCenter.HasMessageWithAnyId(
            AppMessageId.HIsOnMuteWarning,
            AppMessageId.HIsOnMuteWarningTomorrow);
        if (anyMuteWarningActive)
        {
            return false;
        }
        
        var blockingUpdate = context.IsUpdateRecovery ||
                             messagingCenter.HasMessageWithId(AppMessageId.HiAtWrongSideOrder);
        if (blockingUpdate)
        {
            return true;
        }
        
        // A side without update content counts as ready, so with only Left content, an activated
        // left side and a disconnected right side, the result is true.
        var leftIsActive = context.UpdateContent?.Left is null || sessionState.LeftConnectionStatus is HiStatus.ActivatedStatus;
        var rightIsActive = context.UpdateContent?.Right is null || sessionState.RightConnectionStatus is HiStatus.ActivatedStatus;

        return leftIsActive && rightIsActive;
    }
}
