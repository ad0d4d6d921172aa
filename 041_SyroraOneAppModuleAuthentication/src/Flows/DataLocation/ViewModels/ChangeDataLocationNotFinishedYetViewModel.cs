/*
 * Screen offering sign in again, which passes CreateCancellation(false) to the data location flow,
 * or not now, which passes CreateCancellation(true). IsLoading is bound to the sign-in-again
 * command running.
 */
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

/// <summary>
/// The data location change ended (signed out): sign in again, or not now.
/// </summary>
public sealed class ChangeDataLocationNotFinishedYetViewModel : ReactiveObject, INavigationAware<DataLocationNavigationParameter>
{
    public ChangeDataLocationNotFinishedYetViewModel(IDataLocationFlow dataLocationFlow)
    {
        SignInAgainCommand = ReactiveCommand.CreateFromTask(() =>
            dataLocationFlow.GoNextAsync(DataLocationNavigationParameter.CreateCancellation(false)));
        NotNowCommand = ReactiveCommand.CreateFromTask(() =>
            dataLocationFlow.GoNextAsync(DataLocationNavigationParameter.CreateCancellation(true)));
        // While the sign-in-again task runs IsLoading is true; it returns to false when the task
        // ends.
        SignInAgainCommand.IsExecuting.Subscribe(isExecuting => IsLoading = isExecuting);
    }

    [Reactive] public bool IsLoading { get; private set; }

    /// <summary>
    /// Kept as a ReactiveCommand so its IsExecuting stream is available above.
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> SignInAgainCommand { get; }

    public ICommand NotNowCommand { get; }

    /// <summary>
    /// Nothing from the parameter is used.
    /// </summary>
    public void HandleInputParameter(DataLocationNavigationParameter param)
    {
    }
}
