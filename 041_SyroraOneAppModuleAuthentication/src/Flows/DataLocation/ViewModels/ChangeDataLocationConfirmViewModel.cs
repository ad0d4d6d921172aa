/*
 * Confirmation step of the data location flow: Continue hands the parameter it received on
 * navigation back to the flow, and Cancel hands a cancellation. Both go through GoNextAsync, so
 * the flow picks the next screen from the parameter alone.
 */
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

/// <summary>
/// Asks to confirm moving the data to the chosen country; cancelling goes back to the choice.
/// </summary>
public sealed class ChangeDataLocationConfirmViewModel : ReactiveObject, INavigationAware<DataLocationNavigationParameter>
{
    /// <summary>
    /// Null until HandleInputParameter runs.
    /// </summary>
    private DataLocationNavigationParameter? _parameter;

    public ChangeDataLocationConfirmViewModel(IDataLocationFlow dataLocationFlow)
    {
        // With no parameter received, Continue sends CreateCancellation(true), the same thing
        // Cancel sends.
        ContinueChangingCommand = ReactiveCommand.CreateFromTask(() =>
            dataLocationFlow.GoNextAsync(_parameter ?? DataLocationNavigationParameter.CreateCancellation(true)));
        CancelCommand = ReactiveCommand.CreateFromTask(() =>
            dataLocationFlow.GoNextAsync(DataLocationNavigationParameter.CreateCancellation(true)));
    }

    [Reactive] public string DataLocationConfirmText { get; private set; } = string.Empty;

    public ICommand ContinueChangingCommand { get; }

    public ICommand CancelCommand { get; }

    public void HandleInputParameter(DataLocationNavigationParameter param)
    {
        _parameter = param;
        // Only the target country's name reaches the screen; the rest of the parameter is kept for
        // Continue.
        DataLocationConfirmText = param.TargetCountry.Name;
    }
}
