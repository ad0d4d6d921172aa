/*
 * Drives navigation for the pair-again screens under one NavigationTag. Start stores an optional
 * pairing callback and opens the Android unpair page. OnUnpairedAction pushes the bottom sheet
 * under the same tag. GoToPairing and GoBackAsync both call RemovePagesAsync with that tag to
 * close the flow.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids.Android;


namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

public sealed class PairAgainHearingAidsToDeviceFlow : IPairAgainHearingAidsToDeviceFlow
{
    private readonly INavigationService _navigationService;
    private readonly NavigationTag _rootTag;

    private Func<Task> _onGoToPairing;

    public PairAgainHearingAidsToDeviceFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
        _rootTag = new NavigationTag(nameof(PairAgainHearingAidsToDeviceFlow));
        // The default is a no-op, so GoToPairing can await the callback without a null check when
        // Start got none.
        _onGoToPairing = () => Task.CompletedTask;
    }

    public Task Start(PairAgainParameter parameter)
    {
        // A null callback keeps the one already stored, so after several Start calls the last
        // non-null callback is the one used.
        if (parameter.OnGoToPairing != null)
        {
            _onGoToPairing = parameter.OnGoToPairing;
        }

        return NavigateToPlatformPage();
    }

    public Task OnUnpairedAction()
    {
        // Display BottomSheet informing user of the unexpected unpairing

        return _navigationService.NavigateToAsync<PairAgainHearingAidsToDeviceBottomSheetViewModel>(_rootTag, animated: true);
    }

    public async Task GoToPairing()
    {
        // The callback is awaited before the pages are removed, so if it throws, the flow's pages
        // stay open.
        await _onGoToPairing();

        await _navigationService.RemovePagesAsync(_rootTag);
    }

    public async Task GoBackAsync()
    {
        await _navigationService.RemovePagesAsync(_rootTag);
    }

    private Task NavigateToPlatformPage()
    {
        return _navigationService
            .NavigateToAsync<PairAgainHearingAidsToDeviceViewModel>(_rootTag, animated: true);
    }
}
