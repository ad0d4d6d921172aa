/*
 * Drives the iOS location request: first checks that location services are on, then that
 * permission is granted with precise location, then finishes. Start stores the caller's parameter
 * and enters the first step. Each check either advances at once through GoNextAsync or redirects
 * to a page that later calls GoNextAsync, which continues from the stored CurrentStep. Skip, back
 * and success each run their callback from the parameter and then remove the pages opened under
 * this flow's tag.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using static Syrora.OneApp.Module.Contracts.ReusableBlocks.LocationRequestSource;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location.IosFlow;

public class LocationIosFlow : ILocationFlow
{
    private enum Step
    {
        Initial,
        LocationServices,
        Permission
    }

    private readonly ILocationInfo _locationInfo;
    private readonly INavigationService _navigationService;
    private readonly INoInternetPopupFacade _noInternetFacade;
    private readonly IServiceNotAvailablePopupFacade _serviceNotAvailableFacade;
    private readonly IAppLogger<LocationIosFlow> _logger;

    private Step CurrentStep { get; set; }

    private RequestLocationParameter _navigationParameter;

    /// <summary>
    /// Each entry says what GoNextAsync does from that step; for example, from LocationServices it
    /// moves to Permission and runs the permission check, and from Permission it finishes.
    /// </summary>
    private readonly IDictionary<Step, Func<Task>> _goNextFactory;
    private readonly NavigationTag _tag = new("LocationIosFlow");

    public LocationIosFlow(ILocationInfo locationInfo, INavigationService navigationService,
        INoInternetPopupFacade noInternetFacade,
        IServiceNotAvailablePopupFacade serviceNotAvailableFacade,
        IAppLogger<LocationIosFlow> logger)
    {
        _locationInfo = locationInfo;
        _navigationService = navigationService;
        _noInternetFacade = noInternetFacade;
        _serviceNotAvailableFacade = serviceNotAvailableFacade;
        _logger = logger;

        _goNextFactory = new Dictionary<Step, Func<Task>>
        {
            { Step.Initial, () => MoveToStep(Step.LocationServices, HandleLocationServicesCheck) },
            { Step.LocationServices, () => MoveToStep(Step.Permission, HandleLocationPermissionCheck) },
            { Step.Permission, FinishFlow }
        };
    }

    public Task Start(RequestLocationParameter parameter)
    {
        // Start must run before Skip, Back or GoNext, which read this parameter.
        _navigationParameter = parameter;
        _logger.Debug($"Started iOS location flow by: {parameter.RequestSource}");
        
        // Initialization should start flow by itself
        return MoveToStep(Step.Initial, GoNextAsync);
    }

    public Task GoNextAsync() => _goNextFactory[CurrentStep]();

    public Task SkipAsync() => FinishWithCallback(_navigationParameter.OnSkipRequested);

    public Task GoBackAsync() => FinishWithCallback(_navigationParameter.OnBackRequested);

    private Task MoveToStep(Step newStep, Func<Task> moveOperation)
    {
        _logger.Debug($"Changed step from {CurrentStep} to {newStep}");
        
        // Assigning before the operation matters because the operation may call GoNextAsync
        // straight away, which must see the new step rather than rerun this transition.
        CurrentStep = newStep;
        return moveOperation();
    }

    private Task HandleLocationServicesCheck()
    {
        // Example: with services on and permission granted with precise location, Initial,
        // LocationServices and Permission run in one call chain without showing any page.
        if (_locationInfo.LocationEnabled)
        {
            return GoNextAsync();
        }

        _navigationParameter.OnRedirected?.Invoke();
        return _navigationService.NavigateToAsync<LocationServicesViewModel, LocationRequestSource>(_tag, _navigationParameter.RequestSource);
    }

    private async Task HandleLocationPermissionCheck()
    {
        var granted = await _locationInfo.IsLocationPermissionGranted();
        if (granted && _locationInfo.PreciseLocationEnabled)
        {
            await GoNextAsync();
            return;
        }

        _navigationParameter.OnRedirected?.Invoke();
        await _navigationService.NavigateToAsync<LocationPermissionViewModel, LocationRequestSource>(_tag, _navigationParameter.RequestSource);
    }

    private Task FinishFlow() => FinishWithCallback(_navigationParameter.OnLocationGiven);

    private async Task FinishWithCallback(Func<Task> callback)
    {
        // A null callback is skipped, but the pages under the tag are removed in every case, after
        // the callback completes.
        if (callback is not null)
        {
            await callback();
        }

        await _navigationService.RemovePagesAsync(_tag);
    }

    public Task NotifyServiceUnavailableAsync() => _serviceNotAvailableFacade.Start();

    public Task NotifyNoInternetAsync() => _noInternetFacade.Start();
}
