/*
 * Decides whether Find My Hearing Aids is offered, then sends the user either to the unpaired
 * screen or, through IPermissionFlow, to the main map screen. When an instrument is paired it
 * opens the "UX.FindMyHearingAids.Open" measurement and gives the permission flow a handler. That
 * handler's Completed callback navigates to the main screen and its Discarded callback runs
 * FinishFlow. All navigation uses one NavigationTag, which FinishFlow passes to RemovePagesAsync.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Core.Navigation;
// using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Screens.Map; (unused; no such namespace)

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;

public class FindMyHearingAidsFlow : IFindMyHearingAidsFlow
{
    /// <summary>
    /// Every navigation call here passes this tag, and FinishFlow removes pages by it.
    /// </summary>
    private readonly NavigationTag _tag = new("FindMyHearingAidsFlow");

    private readonly INavigationService _navigationService;
    private readonly IPermissionFlow _permissionFlow;
    private readonly ILocalFeatureToggles _featureToggles;
    private readonly IDeviceInfo _deviceInfo;
    private readonly ILocationInfo _locationInfo;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    public FindMyHearingAidsFlow(INavigationService navigationService, IPermissionFlow permissionFlow,
        ILocalFeatureToggles featureToggles, IDeviceInfo deviceInfo, ILocationInfo locationInfo,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _navigationService = navigationService;
        _permissionFlow = permissionFlow;
        _featureToggles = featureToggles;
        _deviceInfo = deviceInfo;
        _locationInfo = locationInfo;
        _performanceMeasurementService = performanceMeasurementService;
    }

    public bool IsSupported()
    {
        // The feature toggle must be on; location services are checked only on Android, so
        // elsewhere the toggle alone decides. For example, Android with services off gives false.
        return _featureToggles.IsFmhaFeatureEnabled &&
               (_deviceInfo.GetPlatform() != Platform.Android || _locationInfo.LocationServicesAvailable);
    }

    public Task StartAsync(bool anyHiPaired)
    {
        if (anyHiPaired)
        {
            // Starts the measurement, or continues a running one, under the name that
            // GoToFindMyHearingAidScreen and PermissionFlow look up later; the result may be null,
            // hence the ?. calls.
            var performanceMeasurement = _performanceMeasurementService.StartOrContinueMeasurement("UX.FindMyHearingAids.Open");

            performanceMeasurement?.RecordStep("FindMyHearingAids Navigation start");

            return _permissionFlow.StartFlow(new PermissionFlowCompleteHandler(GoToFindMyHearingAidScreen,
                FinishFlow));
        }
        // With no paired instrument there is no measurement and no permission check.
        return _navigationService.NavigateToAsync<FindMyHearingAidsUnpairedHiViewModel>(_tag);
    }

    public Task GoBackAsync()
        => _navigationService.GoBackAsync(_tag);

    public Task ShowLearnMoreAsync()
        => _navigationService.NavigateToAsync<FindMyHearingAidsLearnMoreViewModel>(_tag);

    public Task FinishFlow()
        => _navigationService.RemovePagesAsync(_tag);

    private Task GoToFindMyHearingAidScreen()
    {
        // This only continues the measurement, so no step is recorded if none is open.
        var performanceMeasurement = _performanceMeasurementService.ContinueMeasurement("UX.FindMyHearingAids.Open");

        performanceMeasurement?.RecordStep("FindMyHearingAids GoToFindMyHearingAidScreen");

        return _navigationService.NavigateToAsync<FindMyHearingAidsViewModel>(_tag);
    }
}
