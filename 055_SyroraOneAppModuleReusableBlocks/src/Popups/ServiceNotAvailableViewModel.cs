/*
 * Backs the service-not-available popup and, like the no-internet popup, dismisses through the
 * shared popup tag, so both close the same way.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups;

public sealed class ServiceNotAvailableViewModel : ReactiveObject, IContainBackButton
{
    public ServiceNotAvailableViewModel(IPopupDismissingFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.DismissAsync);
    }

    public ICommand GoBackCommand { get; }
}
