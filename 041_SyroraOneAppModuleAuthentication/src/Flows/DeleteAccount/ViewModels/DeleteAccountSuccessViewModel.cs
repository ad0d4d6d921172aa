/*
 * The success page's only action sends IsCancelled true; after a deletion the flow removes its
 * pages and reports true.
 */
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;

public sealed class DeleteAccountSuccessViewModel : ReactiveObject
{
    public DeleteAccountSuccessViewModel(IDeleteAccountFlow deleteAccountFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(() => deleteAccountFlow.GoNextAsync(new DeleteAccountNavigationParameter(true)));
    }

    public ICommand GoBackCommand { get; }
}
