/*
 * Offers two commands: one opens the app's store page through the store link facade so the user
 * can update, and the other steps back in the visit flow.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

public class UpdateAppViewModel: ReactiveObject, IContainBackButton
{
    public UpdateAppViewModel(IApplicationStoreLinkFacade applicationStoreLinkFacade, IVisitFlow remoteAssistanceFlow)
    {
        // Method groups are passed directly, so each command awaits the facade or flow task when
        // executed.
        RequestUpdateCommand = ReactiveCommand.CreateFromTask(applicationStoreLinkFacade.OpenStoreAppLink);
        GoBackCommand = ReactiveCommand.CreateFromTask(remoteAssistanceFlow.GoBackAsync);
    }

    public ICommand RequestUpdateCommand { get; }
    public ICommand GoBackCommand { get; }
}
