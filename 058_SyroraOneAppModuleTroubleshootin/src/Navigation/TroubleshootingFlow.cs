using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Configuration;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

/// <summary>
/// Starts troubleshooting in the solution the parameter names, keeps the parameter's alert bar mode
/// for the screens, and closes its pages on going back.
/// </summary>
public sealed class TroubleshootingFlow : ITroubleshootingFlow, ITroubleshootingAlertBarRunMode
{
    private readonly INavigationService _navigationService;
    private readonly IPairAgainHearingAidsToDeviceFlow _pairAgainFlow;
    private readonly NavigationTag _rootTag = new(nameof(TroubleshootingFlow));

    private TroubleshootingParameter _parameter = new();

    public TroubleshootingFlow(INavigationService navigationService, IPairAgainHearingAidsToDeviceFlow pairAgainFlow)
    {
        _navigationService = navigationService;
        _pairAgainFlow = pairAgainFlow;
    }

    public bool ShouldShowConnectionMessagesAlertBar => _parameter.ShouldShowConnectionMessagesAlertBar;

    public Task Start<T>(TroubleshootingParameter<T> parameter) => Start((TroubleshootingParameter)parameter);

    public Task Start(TroubleshootingParameter parameters)
    {
        _parameter = parameters;

        return parameters.Solution switch
        {
            TroubleshootingSolution.PairAgainYourHearingAids_iOS =>
                _navigationService.NavigateToAsync<PairAgainYourHearingAidsViewModel>(_rootTag),
            TroubleshootingSolution.PairAgainYourHearingAids_Android =>
                _pairAgainFlow.Start(new PairAgainParameter(parameters.Notifications.OnFinishedWithUnpairAction)),
            _ => throw new NotSupportedException($"No troubleshooting screens are built for {parameters.Solution}.")
        };
    }

    public async Task GoBackToAsync()
    {
        await _navigationService.RemovePagesAsync(_rootTag);

        if (_parameter.Notifications.OnFinishedWithNoAction != null)
        {
            await _parameter.Notifications.OnFinishedWithNoAction();
        }
    }
}
