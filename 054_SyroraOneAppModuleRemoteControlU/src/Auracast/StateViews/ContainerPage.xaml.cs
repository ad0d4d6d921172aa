/*
 * Replaces the page's content whenever the view model's Auracast UI state changes, building a new
 * view for each state. The visibility flag, set by the navigation callbacks, decides whether the
 * outgoing and incoming views get navigation notifications before the swap.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.Maui;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Module.RemoteControl.Core;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class ContainerPage : OneAppContentPage, INavigationAware
{
    /// <summary>
    /// Set in OnNavigatedTo and cleared in BeforeNavigatedFrom.
    /// </summary>
    private bool _isPageVisible;

    public ContainerPage(
        ContainerViewModel viewModel,
        INavigationAwareNotifier navigationAwareNotifier)
        : base(viewModel)
    {
        InitializeComponent();

        // Repeated states are dropped, so views are rebuilt only on a real change. Work moves to
        // the main thread because it touches UI, and the subscription is disposed with the view
        // model's subscriptions.
        viewModel
            .WhenAnyValue(vm => vm.UiState)
            .DistinctUntilChanged()
            .ObserveOn(RxApp.MainThreadScheduler)
            .Select(GetView)
            .Do(
                newView =>
                {
                    if (!_isPageVisible)
                    {
                        return;
                    }

                    // The old content is notified while it is still shown, because the next step
                    // assigns the new view.
                    navigationAwareNotifier.CallBeforeNavigatedFrom(ContainerView.Content);
                    navigationAwareNotifier.CallOnNavigatedTo(newView);
                })
            .Do(view => ContainerView.Content = view)
            .Subscribe()
            .DisposeWith(viewModel.Subscriptions);
    }

    /// <summary>
    /// A null or unlisted state gives an empty ContentView.
    /// </summary>
    private static View GetView(AuracastUiState? state)
    {
        return state switch
        {
            AuracastUiState.Connected => new AuracastControlsView(),
            AuracastUiState.FailedToJoin => new FailedToConnectView(),
            AuracastUiState.Reconnecting => new ReconnectingView(),
            AuracastUiState.Connecting => new JoiningView(),
            AuracastUiState.Paused => new BroadcastMutedView(),
            AuracastUiState.FailedToReconnect => new FailedToReconnectView(),
            _ => new ContentView()
        };
    }

    public void OnNavigatedTo()
    {
        _isPageVisible = true;
    }

    public void BeforeNavigatedFrom()
    {
        _isPageVisible = false;
    }
}
