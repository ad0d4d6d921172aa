/*
 * Confirmation page of account deletion: confirm asks the flow to delete (IsCancelled false), go
 * back sends IsCancelled true, which makes the flow finish.
 */
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;

public sealed class DeleteAccountConfirmViewModel : ReactiveObject
{
    public DeleteAccountConfirmViewModel(IDeleteAccountFlow deleteAccountFlow)
    {
        // IsConfirmCommandExecuting stays true for the whole flow call, deletion and navigation
        // included.
        ConfirmCommand = ReactiveCommand.CreateFromTask(() => deleteAccountFlow.GoNextAsync(new DeleteAccountNavigationParameter(false)))
            .WithIsExecutingProperty(this, vm => vm.IsConfirmCommandExecuting);
        GoBackCommand = ReactiveCommand.CreateFromTask(() => deleteAccountFlow.GoNextAsync(new DeleteAccountNavigationParameter(true)));
    }

    public ICommand ConfirmCommand { get; }

    public ICommand GoBackCommand { get; }

    [ObservableAsProperty] public bool IsConfirmCommandExecuting { get; }
}
