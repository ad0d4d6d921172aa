/*
 * Drives the iOS hearing-aid pairing flow as a state machine keyed by IosStep. The constructor
 * builds two tables that map the current step to a transition. A go-next entry sets the following
 * step and runs its handler. That handler shows a view, hands control to another facade (Bluetooth
 * permission, Bluetooth on, troubleshooting, location), or checks a condition and calls
 * GoNextAsync again, so several steps can pass in one call. A go-back entry rewinds CurrentStep
 * and then steps forward from there. Views, facades and the Bluetooth and connection subscriptions
 * call back later and change CurrentStep and Context, and FinishFlowAsync awaits the handler
 * stored by StartFlowAsync before it tears everything down.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
// using Syrora.OneApp.Module.PairingFlow.Core.Flow.ErrorHandling.BLE; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Exceptions;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.IosFlow;

public class IosRoutingStrategy : IRoutingStrategy
{
    /// <summary>
    /// Key into both transition tables; handlers overwrite it before calling GoNextAsync to choose
    /// which entry fires next.
    /// </summary>
    public IosStep CurrentStep { get; set; }
    /// <summary>
    /// Replaced with a new instance on start and restart, so flags such as AreHearingAidsConnected,
    /// IsUnsupportedHiDetected and ConnectivityIssuesTrigger never carry over from an earlier run.
    /// </summary>
    public PairingFlowContext Context { get; private set; } = new();
    
    private readonly ITurnBluetoothOnFacade _turnBluetoothOnFacade;
    private readonly INoBluetoothPermissionFacade _noBluetoothPermissionFacade;
    private readonly ITroubleshootingFacade _troubleshootingFacade;
    private readonly IHearingInstrumentsStateTracker _hearingInstrumentsStateTracker;
    private readonly IPairingSessionLogger _pairingSessionLogger;
    private readonly IPairingManager _pairingManager;
    private readonly IRequestLocationFacade _requestLocationFacade;
    private readonly INavigationService _navigationService;
    /// <summary>
    /// Every page this flow navigates to carries this tag, which lets FinishFlowAsync remove them
    /// together.
    /// </summary>
    private readonly NavigationTag _navigationTag = new NavigationTag("PairingFlowFacade");
    private readonly IAppMessagingCenter _appMessagingCenter;
    private readonly IBluetoothOffSubscriber _bluetoothOffSubscriber;
    /// <summary>
    /// One id per instance; Subscribe and UnSubscribe on the Bluetooth-off subscriber always pair
    /// on it, so this instance holds at most that one callback registration.
    /// </summary>
    private readonly Guid _bluetoothSubscriptionId = Guid.NewGuid();
    private readonly ILocalFeatureToggles _featureToggles;
    /// <summary>
    /// Steps without an entry here, such as LocationGlobal, make GoNextAsync throw.
    /// </summary>
    private readonly IDictionary<IosStep, Func<Task>> _goNextFactory;
    /// <summary>
    /// Only the six steps listed in the constructor support going back; any other step makes
    /// GoBackToAsync throw.
    /// </summary>
    private readonly IDictionary<IosStep, Func<Task>> _goBackFactory;
    private readonly IAppLogger<IosRoutingStrategy> _logger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    /// <summary>
    /// Count of one, used as a non-blocking re-entry guard rather than a queue.
    /// </summary>
    private readonly SemaphoreSlim _goBackToGuard = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Null until StartFlowAsync runs; FinishFlowAsync skips it when null.
    /// </summary>
    private Func<Task> _pairingFlowCompletionHandler;
    /// <summary>
    /// Non-null while waiting for an MFI connection; the null check before subscribing keeps a
    /// second subscription from being created.
    /// </summary>
    private IDisposable _mfiConnectionSubscription;

    public IosRoutingStrategy(ITurnBluetoothOnFacade turnBluetoothOnFacade,
        IBluetoothOffSubscriber bluetoothOffSubscriber, INavigationService navigationService,
        INoBluetoothPermissionFacade noBluetoothPermissionFacade,
        IAppMessagingCenter appMessagingCenter,
        IHearingInstrumentsStateTracker hearingInstrumentsStateTracker,
        ITroubleshootingFacade troubleshootingFacade,
        IPairingSessionLogger pairingSessionLogger,
        ILocalFeatureToggles featureToggles,
        IPairingManager pairingManager, 
        IRequestLocationFacade requestLocationFacade,
        IAppLogger<IosRoutingStrategy> logger,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _turnBluetoothOnFacade = turnBluetoothOnFacade;
        _bluetoothOffSubscriber = bluetoothOffSubscriber;
        _navigationService = navigationService;
        _noBluetoothPermissionFacade = noBluetoothPermissionFacade;
        _appMessagingCenter = appMessagingCenter;
        _hearingInstrumentsStateTracker = hearingInstrumentsStateTracker;
        _troubleshootingFacade = troubleshootingFacade;
        _pairingSessionLogger = pairingSessionLogger;
        _featureToggles = featureToggles;
        _pairingManager = pairingManager;
        _requestLocationFacade = requestLocationFacade;
        _logger = logger;
        _performanceMeasurementService = performanceMeasurementService;
        // Example chain from Initial: the entry sets PairWithNewHearingAids and shows that view.
        // The next GoNextAsync sets BluetoothPermissionCheck. With no permission message that
        // handler calls GoNextAsync at once, reaching BluetoothStateCheck and then BatteriesCheck
        // within one call. RestartHearingAidsLoop leads back to BatteriesCheck; CheckPairingState
        // enters it when instruments are already bonded.
        _goNextFactory = new Dictionary<IosStep, Func<Task>>()
        {
            { IosStep.Initial, () => HandleGoNext(IosStep.PairWithNewHearingAids, ShowPairWithHearingAidsView) },
            {
                IosStep.PairWithNewHearingAids,
                () => HandleGoNext(IosStep.BluetoothPermissionCheck, CheckBluetoothPermissionAsync)
            },
            {
                IosStep.BluetoothPermissionCheck,
                () => HandleGoNext(IosStep.BluetoothStateCheck, CheckBluetoothStateAsync)
            },
            {
                IosStep.BluetoothStateCheck,
                () => HandleGoNext(IosStep.BatteriesCheck, ShowCheckBeforePairingView)
            },
            {
                IosStep.BatteriesCheck,
                () => HandleGoNext(IosStep.RestartHearingAids, ShowRestartHearingAidsView)
            },
            {
                IosStep.RestartHearingAids,
                () => HandleGoNext(IosStep.PairingStateCheck, CheckPairingState)
            },
            {
                IosStep.RestartHearingAidsLoop,
                () => HandleGoNext(IosStep.BatteriesCheck, ShowCheckBeforePairingView)
            },
            {
                IosStep.PairingStateCheck,
                () => HandleGoNext(IosStep.PairingInstructions, ShowPairingInstructionsView)
            },
            {
                IosStep.PairingInstructions,
                () => HandleGoNext(IosStep.PairToHearingAids, ShowPairingView)
            },
            {
                IosStep.PairToHearingAids,
                () => HandleGoNext(IosStep.SelectedHearingAidsValidation, CheckGenerationAndBrand)
            },
            {
                IosStep.SelectedHearingAidsValidation,
                () => HandleGoNext(IosStep.CheckConnectionState, CheckConnectionState)
            },
            {
                IosStep.CheckConnectionState, () =>
                HandleGoNext(IosStep.LocationGlobal, CheckLocationPermissionsAsync)
            }
        };
        // Each entry rewinds to the step before the screen it returns to, because HandleGoBack
        // then calls GoNextAsync. From PairingInstructions it rewinds to BluetoothStateCheck,
        // whose go-next entry sets BatteriesCheck and runs ShowCheckBeforePairingView.
        _goBackFactory = new Dictionary<IosStep, Func<Task>>()
        {
            { IosStep.BatteriesCheck, () => HandleGoBack(IosStep.Initial) },
            { IosStep.BluetoothStateCheck, () => HandleGoBack(IosStep.Initial) },
            { IosStep.RestartHearingAids, () => HandleGoBack(IosStep.PairWithNewHearingAids) },
            { IosStep.RestartHearingAidsLoop, () => HandleGoBack(IosStep.RestartHearingAids) },
            { IosStep.PairingInstructions, () => HandleGoBack(IosStep.BluetoothStateCheck) },
            { IosStep.CheckConnectionState, () => HandleGoBack(IosStep.PairingInstructions) }
        };
        CurrentStep = IosStep.Initial;
    }

    public Task StartFlowAsync(Func<Task> completionHandler)
    {
        _pairingManager.ReinitializeSessionAsync();

        _pairingFlowCompletionHandler = completionHandler;
        // Its counterpart is DisposeSubscriptions in FinishFlowAsync; RestartFlowAsync does not
        // call it again.
        _bluetoothOffSubscriber.InitializeSubscriptions();
        Context = new PairingFlowContext();
        CurrentStep = IosStep.Initial;
        return GoNextAsync();
    }

    /// <summary>
    /// Keeps the stored completion handler and the subscriber's initialized subscriptions. It drops
    /// this instance's Bluetooth callback and MFI subscription, so CheckBluetoothStateAsync and
    /// ShowCheckBeforePairingView can register new ones on the next pass.
    /// </summary>
    public Task RestartFlowAsync()
    {
        _pairingManager.ReinitializeSessionAsync();

        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        DisposeMfiConnectionSubscription();

        Context = new PairingFlowContext();
        CurrentStep = IosStep.Initial;
        return GoNextAsync();
    }

    /// <summary>
    /// Reached from location, Bluetooth-on and troubleshooting callbacks and from
    /// CheckConnectionState. The completion handler is awaited before the session logger stops and
    /// the tagged pages are removed.
    /// </summary>
    public async Task FinishFlowAsync()
    {
        _pairingSessionLogger.LogPairingSessionCompleted();
        if (_pairingFlowCompletionHandler != null)
        {
            await _pairingFlowCompletionHandler();
        }

        _pairingSessionLogger.Stop();

        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        DisposeMfiConnectionSubscription();
        _bluetoothOffSubscriber.DisposeSubscriptions();
        await _navigationService.RemovePagesAsync(_navigationTag);
    }

    public Task GoNextAsync()
    {
        // TryGetValue leaves action null for a missing key, which sends the call to the throw
        // below.
        _goNextFactory.TryGetValue(CurrentStep, out var action);
        if (action != null)
        {
            return action();
        }
        else
        {
            throw new InvalidOperationException($"GoNextAsync is not supported in current state: {CurrentStep}");
        }
    }

    public async Task GoBackToAsync()
    {
        // A zero timeout returns false at once if another back request holds the guard, so a
        // second request is logged and dropped instead of waiting.
        var acquired = await _goBackToGuard.WaitAsync(0);
        if (!acquired)
        {
            _logger.Warning("GoBackToAsync is already running.", nameof(GoBackToAsync));
            return;
        }

        try
        {
            _goBackFactory.TryGetValue(CurrentStep, out var action);
            if (action == null)
            {
                throw new InvalidOperationException($"GoBackToAsync is not supported in current state: {CurrentStep}");
            }

            // The action's whole forward chain runs while the guard is held; the finally block
            // releases it even when the chain or the lookup throws.
            await action();
        }
        finally
        {
            _goBackToGuard.Release();
        }
    }

    /// <summary>
    /// Three outcomes. If the Fmha toggle is on and the aids are connected, the flow moves on to
    /// the location check. If they are connected with the toggle off, the flow finishes and skips
    /// location. If they are not connected, troubleshooting starts.
    /// </summary>
    private Task CheckConnectionState()
    {
        if (_featureToggles.IsFmhaFeatureEnabled && Context.AreHearingAidsConnected)
        {
            return GoNextAsync();
        }
        if (Context.AreHearingAidsConnected)
        {
            return FinishFlowAsync();
        }
        return StartTroubleshootingRoutingFlow();
    }

    /// <summary>
    /// The step is set before the task runs, so any GoNextAsync the task itself calls uses the new
    /// step's entry.
    /// </summary>
    private Task HandleGoNext(IosStep nextStep, Func<Task> task)
    {
        CurrentStep = nextStep;
        return task();
    }

    private Task HandleGoBack(IosStep nextStep)
    {
        CurrentStep = nextStep;
        return GoNextAsync();
    }

    /// <summary>
    /// Both outcomes finish the flow; LocationGlobal has no go-next entry, so the flow ends here.
    /// </summary>
    private Task CheckLocationPermissionsAsync()
    {
        var locationParameter = new RequestLocationParameter(
            LocationRequestSource.Pairing,
            onLocationGiven: FinishFlowAsync,
            onBackRequested: FinishFlowAsync);

        return _requestLocationFacade.Start(locationParameter);
    }

    private async Task CheckBluetoothPermissionAsync()
    {
        // With the permission message present, the facade gets GoNextAsync, which continues to the
        // Bluetooth state check, and RestartFlowAsync as its completion callbacks.
        if (_appMessagingCenter.HasMessageWithId(AppMessageId.NoBluetoothPermission))
        {
            var completionHandler =
                new CompletionHandler(GoNextAsync,
                    RestartFlowAsync);
            await _noBluetoothPermissionFacade.Start(completionHandler);
        }
        else
        {
            await GoNextAsync();
        }
    }
    
    private async Task CheckBluetoothStateAsync()
    {
        // Registering before the check means Bluetooth being switched off at any later step also
        // opens the Bluetooth-on flow through OnBluetoothStateChanged.
        _bluetoothOffSubscriber.Subscribe(_bluetoothSubscriptionId, OnBluetoothStateChanged);
        
        if (_appMessagingCenter.HasMessageWithId(AppMessageId.BluetoothOff))
        {
            await StartBluetoothOnFlowAsync();
        }
        else
        {
            await GoNextAsync();
        }
    }

    private async Task StartBluetoothOnFlowAsync()
    {
        // Unsubscribes so further Bluetooth-off events do not restart this flow while its screen
        // is active; BluetoothTurnedOnCallback subscribes again.
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        // Forcing this step, even when triggered from a later one, means the turned-on callback
        // continues to BatteriesCheck and a back request returns to Initial.
        CurrentStep = IosStep.BluetoothStateCheck;
        try
        {
            var navigationParameters = new TurnBluetoothOnParameter(BluetoothTurnedOnCallback,
                FinishFlowAsync,
                OnBackRequested: GoBackToAsync);
            await _turnBluetoothOnFacade.Start(navigationParameters);
        }
        catch (BluetoothInitializationException ex)
        {
            _logger.Error($"Could not turn on bluetooth in OnBluetoothStateChanged: {ex.Message}");
        }
    }

    private Task CheckGenerationAndBrand()
    {
        // Runs at SelectedHearingAidsValidation, so GoNextAsync moves on to CheckConnectionState.
        return Context.IsUnsupportedHiDetected ? ShowUnsupportedHearingAidsView() : GoNextAsync();
    }

    private async Task ShowCheckBeforePairingView()
    {
        var ports = await _pairingManager.GetBleConnectedPorts();
        // Any already connected BLE port skips the batteries and restart screens. The step is
        // forced to PairingInstructions, so GoNextAsync shows the pairing view.
        if (ports.Length > 0)
        {
            CurrentStep = IosStep.PairingInstructions;
            await GoNextAsync();
            return;
        }

        // Only true values pass the filter; OnMfiConnected disposes the subscription on the first
        // one.
        if (_hearingInstrumentsStateTracker.HearingInstrumentsConnectedObservable != null && _mfiConnectionSubscription == null)
        {
            _mfiConnectionSubscription = _hearingInstrumentsStateTracker.HearingInstrumentsConnectedObservable
                        .Where(x => x == true).DoAsync(async (_) =>
                        {
                            await OnMfiConnected();
                        }).Subscribe();
        }

        if (Context.ConnectivityIssuesTrigger == ConnectivityIssuesTrigger.Immediate)
        {
            // this is a special case
            // when backing from the troubleshooting flow, we truly arrive from a very early
            // state of the pairing flow. We must inject a "fake" progression.
            Context.ConnectivityIssuesTrigger = ConnectivityIssuesTrigger.Directly;
            // Setting BatteriesCheck makes GoNextAsync move to RestartHearingAids. With the
            // trigger now Directly, ShowRestartHearingAidsView starts connectivity
            // troubleshooting.
            CurrentStep = IosStep.BatteriesCheck;
            await GoNextAsync();
        }
        else
        {
            await _navigationService.GoBackToAsync<CheckTheBatteriesViewModel>(tag: _navigationTag);
        }
    }

    private Task CheckPairingState()
    {
        // With nothing bonded, GoNextAsync from PairingStateCheck shows the pairing instructions.
        // Otherwise the loop step sends the flow back to ShowCheckBeforePairingView.
        if (_hearingInstrumentsStateTracker.PairingState == BondedHearingInstruments.None)
        {
            return GoNextAsync();
        }

        CurrentStep = IosStep.RestartHearingAidsLoop;
        return GoNextAsync();
    }
        
    private Task ShowPairingInstructionsView()
        => _navigationService.NavigateToAsync<PairingInstructionsViewModel>(_navigationTag);

    private Task ShowPairingView()
    {
        // Starts or continues the connectivity measurement and records a step before the pairing
        // view is shown.
        _performanceMeasurementService.StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId).RecordStep("Starting pairing flow", SensorExecutionMode.Sequential);
        return _navigationService.NavigateToAsync<PairingToHearingAidsViewModel>(_navigationTag);
    }

    private Task ShowUnsupportedHearingAidsView()
        => _navigationService.NavigateToAsync<UnsupportedHearingAidsViewModel>(_navigationTag);
    
    private Task ShowPairWithHearingAidsView()
    {
        // Drops the Bluetooth callback on the first screen; CheckBluetoothStateAsync registers it
        // again.
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        return _navigationService.GoBackToAsync<PairWithHearingAidsViewModel>(_navigationTag);
    }
    
    private Task ShowRestartHearingAidsView()
    {
        // The trigger escalates on each pass. None becomes FromButton and the view is shown
        // without animation. FromButton becomes Directly and the view is shown with the flag true.
        // Directly opens pairing connectivity troubleshooting. Any other value only logs a
        // warning.
        return Context.ConnectivityIssuesTrigger switch
        {
            ConnectivityIssuesTrigger.Directly => ConnectivityIssuesFlowDirectlyInitiated(),
            ConnectivityIssuesTrigger.FromButton => ConnectivityIssueFlowRepeatedFromButton(),
            ConnectivityIssuesTrigger.None => ConnectivityIssueFlowButtonInitiated(),
            _ => HandleDefault()
        };

        Task ConnectivityIssuesFlowDirectlyInitiated()
        {
            DisposeMfiConnectionSubscription();
            return StartTroubleshootingRoutingFlowWithConnectivityIssues();
        }

        Task ConnectivityIssueFlowRepeatedFromButton()
        {
            Context.ConnectivityIssuesTrigger = ConnectivityIssuesTrigger.Directly;
            // Rewinding to BluetoothStateCheck makes the next GoNextAsync run
            // ShowCheckBeforePairingView again.
            CurrentStep = IosStep.BluetoothStateCheck;
            return _navigationService.NavigateToAsync<RestartHearingAidsViewModel, bool>(_navigationTag, true);
        }

        Task ConnectivityIssueFlowButtonInitiated(bool shouldUseAnimation = false) 
        {
            Context.ConnectivityIssuesTrigger = ConnectivityIssuesTrigger.FromButton;
            return _navigationService.NavigateToAsync<RestartHearingAidsViewModel, bool>(_navigationTag, shouldUseAnimation);
        }

        Task HandleDefault()
        {
            _logger.Warning( $"State not supported", nameof(ShowRestartHearingAidsView));
            return Task.CompletedTask;
        }
    }

    private async Task OnMfiConnected()
    {
        // Disposing first ensures the handler runs at most once per subscription.
        DisposeMfiConnectionSubscription();
        // If the pairing view is not already active, jumping to PairingInstructions makes
        // GoNextAsync show it.
        if(CurrentStep != IosStep.PairToHearingAids)
        {
            CurrentStep = IosStep.PairingInstructions;
            await GoNextAsync();
        }
    }

    /// <summary>
    /// Returns Unit to fit the callback shape passed to Subscribe; a false value does nothing.
    /// </summary>
    private async Task<Unit> OnBluetoothStateChanged(bool isBluetoothOff)
    {
        if (isBluetoothOff)
        {
            await StartBluetoothOnFlowAsync();
        }
        return Unit.Default;
    }

    private async Task BluetoothTurnedOnCallback()
    {
        _bluetoothOffSubscriber.Subscribe(_bluetoothSubscriptionId, OnBluetoothStateChanged);
        await GoNextAsync();
    }

    private Task StartTroubleshootingRoutingFlow()
    {
        // Back rewinds from the current step; from CheckConnectionState that leads to
        // PairingInstructions. ProceedToNextStep goes through RestartHearingAids to the pairing
        // state check. The remaining callbacks finish or restart the flow.
        var notifications = new TroubleshootingNotifications(Back, ProceedToNextStep, FinishFlowAsync, RestartFlowAsync, FinishFlowAsync);
        return _troubleshootingFacade.Start(
            new TroubleshootingParameter(notifications, TroubleshootingSolution.ConnectivityIssues));
        
        Task Back() => GoBackToAsync();
        Task ProceedToNextStep()
        {
            CurrentStep = IosStep.RestartHearingAids;
            return GoNextAsync();
        }
    }
    
    private Task StartTroubleshootingRoutingFlowWithConnectivityIssues()
    {
        // Every outcome given here restarts the flow from Initial.
        var notifications = new TroubleshootingNotifications(OnFinishedWithNoAction: RestartFlowAsync, OnFinishedWithRestartHIsAction: RestartFlowAsync, OnFinishedWithTryWithoutHIsAction: RestartFlowAsync);
        return _troubleshootingFacade.Start(
            new TroubleshootingParameter(notifications, TroubleshootingSolution.PairingConnectivityIssues));
    }

    private void DisposeMfiConnectionSubscription() 
    {
        _mfiConnectionSubscription?.Dispose();
        // Nulling the field lets ShowCheckBeforePairingView subscribe again. Calling this with no
        // subscription does nothing.
        _mfiConnectionSubscription = null;
    }
}
