/*
 * Backs the update-app page: the back command leaves through the update flow, and the update
 * command opens the app's store listing through the store-link facade.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Update;

public class UpdateAppViewModel : ReactiveObject, IContainBackButton
{
    public UpdateAppViewModel(IApplicationStoreLinkFacade storeLinkFacade, IUpdateAppFlow updateAppFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(updateAppFlow.GoBackAsync);
        UpdateAppCommand = ReactiveCommand.CreateFromTask(storeLinkFacade.OpenStoreAppLink);
    }
    
    public ICommand GoBackCommand { get; }
    
    public ICommand UpdateAppCommand { get; }
}
