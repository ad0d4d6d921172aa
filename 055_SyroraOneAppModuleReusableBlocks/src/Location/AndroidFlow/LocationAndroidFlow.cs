/*
 * Drives the Android location request as a three-step state machine: check permission with precise
 * location, then check that device location is on, then finish. Start records the caller's
 * parameter and enters the first step. Each step either passes straight to the next through
 * GoNextAsync or redirects to a page and waits for that page to call GoNextAsync, which resumes
 * from the stored CurrentStep. Skip, back and success all end the same way: they run the matching
 * callback and then remove the pages opened under this flow's navigation tag.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location.AndroidFlow;

public class LocationAndroidFlow : ILocationFlow
{
    private enum Step
    {
        Initial,
        Permission,
        LocationEnabled
    }

    private readonly ILocationInfo _locationInfo;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    private readonly IServiceNotAvailablePopupFacade _serviceNotAvailablePopupFacade;
    private readonly INavigationService _navigationService;
    private readonly IAppLogger<LocationAndroidFlow> _logger;

    private Step CurrentStep { get; set; }

    private LocationRequestSource RequestSource => _navigationParameter.RequestSource;

    private RequestLocationParameter _navigationParameter;

    /// <summary>
    /// Maps the current step to the action that advances from it; every Step value has an entry, so
    /// the indexer in GoNextAsync finds one for any step.
    /// </summary>
    private readonly IDictionary<Step, Func<Task>> _goNextFactory;
    private readonly NavigationTag _tag = new("LocationAndroidFlow");

    public LocationAndroidFlow(ILocationInfo locationInfo, INoInternetPopupFacade noInternetPopupFacade,
        IServiceNotAvailablePopupFacade serviceNotAvailablePopupFacade, INavigationService navigationService,
        IAppLogger<LocationAndroidFlow> logger)
    {
        _locationInfo = locationInfo;
        _noInternetPopupFacade = noInternetPopupFacade;
        _serviceNotAvailablePopupFacade = serviceNotAvailablePopupFacade;
        _navigationService = navigationService;
        _logger = logger;

        _goNextFactory = new Dictionary<Step, Func<Task>>
        {
            { Step.Initial, () => MoveToStep(Step.Permission, RequestLocationPermission) },
            { Step.Permission, () => MoveToStep(Step.LocationEnabled, RequestLocationEnabled) },
            { Step.LocationEnabled, FinishFlowGracefully }
        };
    }

    public Task Start(RequestLocationParameter parameter)
    {
        // Start must run first, since Skip, Back and the step actions all read
        // _navigationParameter.
        _navigationParameter = parameter;
        _logger.Debug($"Started Android location flow by: {parameter.RequestSource}");
        
        // Initialization should start flow by itself
        return MoveToStep(Step.Initial, GoNextAsync);
    }

    public Task GoNextAsync() => _goNextFactory[CurrentStep]();

    public Task SkipAsync() => FinishWithCallback(_navigationParameter.OnSkipRequested);

    public Task GoBackAsync() => FinishWithCallback(_navigationParameter.OnBackRequested);

    private Task MoveToStep(Step newStep, Func<Task> moveOperation)
    {
        _logger.Debug($"Changed step from {CurrentStep} to {newStep}");
        
        // The step is set before the operation runs so that a nested GoNextAsync inside it looks
        // up the new step; otherwise it would rerun the same transition.
        CurrentStep = newStep;
        return moveOperation();
    }

    private async Task RequestLocationPermission()
    {
        var granted = await _locationInfo.IsLocationPermissionGranted();
        // Both permission and precise location are required; for example, permission granted with
        // only approximate location still sends the user to the permission page.
        if (granted && _locationInfo.PreciseLocationEnabled)
        {
            await GoNextAsync();
            return;
        }

        _navigationParameter.OnRedirected?.Invoke();
        await _navigationService.NavigateToAsync<LocationPermissionViewModel, LocationRequestSource>(_tag, RequestSource);
    }

    private Task RequestLocationEnabled()
    {
        if (_locationInfo.LocationEnabled)
        {
            return GoNextAsync();
        }

        _navigationParameter.OnRedirected?.Invoke();
        return _navigationService.NavigateToAsync<LocationEnabledViewModel>(_tag, true);
    }

    private Task FinishFlowGracefully() => FinishWithCallback(_navigationParameter.OnLocationGiven);

    private async Task FinishWithCallback(Func<Task> callback)
    {
        if (callback is not null)
        {
            await callback();
        }

        await _navigationService.RemovePagesAsync(_tag);
    }

    public Task NotifyServiceUnavailableAsync() => _serviceNotAvailablePopupFacade.Start();

    public Task NotifyNoInternetAsync() => _noInternetPopupFacade.Start();
}
