/*
 * Backs the transfer-in-progress screen: it keeps the last navigation parameter it receives, and
 * its back command hands that parameter to the data-location flow.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;

public sealed class DataTransferInProgressViewModel :  ReactiveObject, INavigationAware<DataLocationNavigationParameter>
{
    public DataTransferInProgressViewModel(IDataLocationFlow dataLocationFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(_ =>
        {
            // If no parameter has arrived, a non-cancelled one is used, which the flow maps to a
            // SomethingWentWrong result for this screen.
            _navigationParameter ??= DataLocationNavigationParameter.CreateCancellation(false);
            return dataLocationFlow.GoNextAsync(_navigationParameter);
        });
    }

    public ICommand GoBackCommand { get; }

    public void HandleInputParameter(DataLocationNavigationParameter param) => _navigationParameter = param;
    
    private DataLocationNavigationParameter? _navigationParameter;
}
