/*
 * Shows the remote-control screen for the view model's current State: each time State changes, the
 * injected factory returns the matching view, which replaces this view's Content on the main
 * thread.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using Syrora.OneApp.Module.RemoteControl.UI.Recovery;
using Syrora.OneApp.Module.RemoteControl.UI.Views;
using System;
using System.Reactive.Linq;
using Microsoft.Maui.Controls;
using ReactiveUI;
using ReactiveUI.Maui;

namespace Syrora.OneApp.Module.RemoteControl.UI.Root
{
    public class RemoteControlView : ReactiveContentView<RemoteControlViewModel>, INavigationAware
    {
        public RemoteControlView(RemoteControlViewModel viewModel, IRemoteControlViewFactory viewFactory)
        {
            ViewModel = viewModel;
            // WhenAnyValue also emits the current State at subscription, so Content is filled
            // during construction and then replaced on each later change.
            viewModel.WhenAnyValue(vm => vm.State)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(state => Content = viewFactory.GetView(state));
        }

        public bool ShouldNotifyChildComponents => false;
    }
}
