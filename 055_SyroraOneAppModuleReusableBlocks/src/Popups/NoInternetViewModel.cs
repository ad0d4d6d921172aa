/*
 * Backs the no-internet popup; its back command runs the shared dismissal, and as a
 * ReactiveCommand it can't run again until that dismissal finishes.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups;

public sealed class NoInternetViewModel : ReactiveObject, IContainBackButton
{
    public NoInternetViewModel(IPopupDismissingFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.DismissAsync);
    }

    public ICommand GoBackCommand { get; }
}
