/*
 * Restart screen whose troubleshooting shortcut is enabled only by a true navigation parameter. In
 * that case IsLoading stays true for nine seconds until a timer clears it, and leaving the screen
 * cancels that timer.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

public sealed class RestartHearingAidsViewModel : OneAppViewModel, IContainBackButton, INavigationAware<bool>
{
    private readonly IRoutingStrategy _routingStrategy;
    private const int DelayingTimeInSeconds = 9;
    private IDisposable _delayingSubscription;

    [Reactive]
    public bool IsLoading { get; private set; }

    /// <summary>
    /// This is reactive because it is assigned after construction. It stays null when the parameter
    /// is false.
    /// </summary>
    [Reactive]
    public ICommand GoToTroubleshootingCommand { get; private set; }

    public ICommand GoNextCommand { get; }

    public ICommand GoBackCommand { get; }

    public RestartHearingAidsViewModel(IRoutingStrategy routingStrategy)
    {
        _routingStrategy = routingStrategy;
        GoNextCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoNextAsync).WithExecutionBlocker(this);
        GoBackCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoBackToAsync).WithExecutionBlocker(this);
    }

    public void HandleInputParameter(bool isTroubleshootingButtonVisible)
    {
        if (isTroubleshootingButtonVisible)
        {
            GoToTroubleshootingCommand =
                ReactiveCommand.CreateFromTask(() => GoToConnectivityIssuesTroubleshooting(_routingStrategy));
            _delayingSubscription = SubscribeDelayingTimers();
            IsLoading = true;
        }
    }

    private async Task GoToConnectivityIssuesTroubleshooting(IRoutingStrategy routingStrategy)
    {
        // The context trigger is set before navigating, so it is already Immediate when
        // GoNextAsync runs.
        routingStrategy.Context.ConnectivityIssuesTrigger = ConnectivityIssuesTrigger.Immediate;
        await routingStrategy.GoNextAsync();
    }

    /// <summary>
    /// The timer fires on the task pool, and ObserveOn moves the IsLoading change to the main
    /// thread for bound views.
    /// </summary>
    private IDisposable SubscribeDelayingTimers()
        => Observable.Timer(TimeSpan.FromSeconds(DelayingTimeInSeconds), RxApp.TaskpoolScheduler)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ => { IsLoading = false; }).Subscribe();

    public void BeforeNavigatedFrom()
    {
        // Disposing before the nine seconds pass stops IsLoading from being changed after the
        // screen is left.
        _delayingSubscription?.Dispose();
        _delayingSubscription = null;
    }
}
