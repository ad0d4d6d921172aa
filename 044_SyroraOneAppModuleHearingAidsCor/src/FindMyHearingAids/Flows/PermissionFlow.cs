/*
 * Runs a fixed chain of checks before a caller's screen: internet reachability, then a location
 * request, then completion. Each step is a _stepFactory entry keyed by CurrentStep. Success ends
 * in FinishFlow, which calls Completed, while GoBack calls Discarded; both remove pages under this
 * flow's tag. Without internet a popup is shown and neither callback runs. The handler and step
 * live on the instance, so StartFlow resets both.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;

public interface IPermissionFlow
{
    Task StartFlow(PermissionFlowCompleteHandler? completeHandler);
}

/// <summary>
/// Completed runs after every check passes; Discarded runs from GoBack.
/// </summary>
public record PermissionFlowCompleteHandler(
    Func<Task> Completed,
    Func<Task> Discarded
);

public class PermissionFlow : IPermissionFlow
{
    private readonly NavigationTag _tag = new("PermissionFlow");

    private readonly INetworkStateProvider _networkStateProvider;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    private readonly INavigationService _navigationService;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    private readonly IRequestLocationFacade _requestLocationFacade;

    /// <summary>
    /// Trace with internet available: Initial sets InternetCheck and checks the network, which
    /// calls GoNext. InternetCheck then sets LocationCheck and starts the location request. Its
    /// GoNext callback reaches LocationCheck and runs FinishFlow.
    /// </summary>
    private readonly IDictionary<Step, Func<Task>> _stepFactory;
    private PermissionFlowCompleteHandler? _completeHandler;

    private Step CurrentStep { get; set; }

    public PermissionFlow(INetworkStateProvider networkStateProvider,
        INoInternetPopupFacade noInternetPopupFacade,
        INavigationService navigationService,
        IRequestLocationFacade requestLocationFacade,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _networkStateProvider = networkStateProvider;
        _noInternetPopupFacade = noInternetPopupFacade;
        _navigationService = navigationService;
        _requestLocationFacade = requestLocationFacade;
        _performanceMeasurementService = performanceMeasurementService;

        _stepFactory = new Dictionary<Step, Func<Task>>
        {
            { Step.Initial, () => HandleGoNext(Step.InternetCheck, CheckInternetConnection) },
            { Step.InternetCheck, () => HandleGoNext(Step.LocationCheck, CheckLocationState) },
            { Step.LocationCheck, FinishFlow }
        };
    }

    public Task StartFlow(PermissionFlowCompleteHandler? completeHandler)
    {
        _completeHandler = completeHandler;
        CurrentStep = Step.Initial;

        return GoNext();
    }

    private Task GoNext()
    {
        return _stepFactory[CurrentStep]();
    }

    private async Task GoBack()
    {
        await _navigationService.RemovePagesAsync(_tag);
        // Pages are removed before Discarded runs, while FinishFlow calls Completed first; a null
        // handler becomes a completed task so the await still works.
        await (_completeHandler?.Discarded() ?? Task.CompletedTask);
    }

    private Task Redirected()
    {
        // Ends the open measurement without calling either handler callback.
        var performanceMeasurement = _performanceMeasurementService.ContinueMeasurement("UX.FindMyHearingAids.Open");
        performanceMeasurement?.Dispose();

        return Task.CompletedTask;
    }

    private Task HandleGoNext(Step nextStep, Func<Task> task)
    {
        // Must happen before task(): the check may call GoNext at once, and GoNext has to find the
        // next step rather than rerun this one.
        CurrentStep = nextStep;
        return task();
    }

    private Task CheckInternetConnection()
    {
        if (_networkStateProvider.IsInternetReachable)
            return GoNext();

        // The measurement is closed and the popup shown; GoNext is not called, so the flow stops
        // here.
        var performanceMeasurement = _performanceMeasurementService.ContinueMeasurement("UX.FindMyHearingAids.Open");
        performanceMeasurement?.Dispose();

        return _noInternetPopupFacade.Start();
    }

    private Task CheckLocationState()
    {
        // GoNext, GoBack and Redirected are the facade's callbacks, with null in the second slot;
        // the flow moves on only when the facade calls one of them.
        return _requestLocationFacade.Start(new RequestLocationParameter(
            LocationRequestSource.FindMyHearingAids,
            GoNext, null, GoBack, Redirected));
    }

    private async Task FinishFlow()
    {
        await (_completeHandler?.Completed() ?? Task.CompletedTask);
        await _navigationService.RemovePagesAsync(_tag);
    }

    private enum Step
    {
        /// <summary>
        /// Zero makes Initial the default value of CurrentStep.
        /// </summary>
        Initial = 0,
        InternetCheck,
        LocationCheck
    }
}
