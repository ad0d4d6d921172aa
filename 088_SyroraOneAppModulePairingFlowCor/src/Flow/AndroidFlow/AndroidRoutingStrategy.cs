/*
 * Runs the Android hearing-aid pairing flow as a state machine over AndroidStep values. Each
 * GoNextAsync call looks up the current step in a forward table, moves CurrentStep on, and runs
 * that step's action. An action either shows a page under one shared navigation tag, or checks
 * PairingFlowContext and calls GoNextAsync again to skip ahead. Location, permission, Bluetooth-on
 * and troubleshooting facades receive GoNextAsync, GoBackToAsync, RestartFlowAsync or
 * FinishFlowAsync as callbacks, so the machine resumes when they end. A Bluetooth-off subscription
 * taken at the Bluetooth state check can interrupt later steps. StartFlowAsync must run first,
 * since it stores the completion handler and initializes subscriptions.
 */
using System.Reactive;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
// using Syrora.OneApp.Lib.Hal.Session.Contracts.Extensions; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

internal class AndroidRoutingStrategy : IRoutingStrategy
{
    private readonly INavigationService _navigationService;
    private readonly ITroubleshootingFacade _troubleshootingFacade;
    private readonly IAppMessagingCenter _appMessagingCenter;
    /// <summary>
    /// Forward table keyed by the step just completed; each entry names the step being entered and
    /// the action to run. Troubleshooting has no entry, so GoNextAsync throws while the flow is in
    /// that step.
    /// </summary>
    private readonly IDictionary<AndroidStep, Func<Task>> _goNextFactory;
    /// <summary>
    /// Back table with entries for only seven steps; GoBackToAsync throws from any other step.
    /// </summary>
    private readonly IDictionary<AndroidStep, Func<Task>> _goBackFactory;
    private readonly ITurnBluetoothOnFacade _turnBluetoothOnFacade;
    private readonly IBluetoothOffSubscriber _bluetoothOffSubscriber;
    private readonly INoBluetoothPermissionFacade _noBluetoothPermissionFacade;
    private readonly IPairingSessionLogger _pairingSessionLogger;
    private readonly IRequestLocationFacade _requestLocationFacade;
    private readonly IAppLogger<AndroidRoutingStrategy> _logger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Every page this flow pushes carries this tag, so FinishFlowAsync can remove them all in one
    /// call.
    /// </summary>
    private readonly NavigationTag _navigationTag = new("PairingFlowFacade");
    /// <summary>
    /// One slot, taken with a zero timeout, so a second GoBackToAsync made while one runs is
    /// dropped with a warning instead of queued.
    /// </summary>
    private readonly SemaphoreSlim _goBackToGuard = new(1, 1);
    /// <summary>
    /// One id per strategy instance; every Subscribe and UnSubscribe call on the Bluetooth-off
    /// subscriber uses it.
    /// </summary>
    private readonly Guid _bluetoothSubscriptionId = Guid.NewGuid();
    /// <summary>
    /// Null until StartFlowAsync stores it; FinishFlowAsync skips it while null.
    /// </summary>
    private Func<Task>? _pairingFlowCompletionHandler;
    /// <summary>
    /// The setter is public, so outside code can move the flow; the next GoNextAsync continues from
    /// whatever step is set.
    /// </summary>
    public AndroidStep CurrentStep { get; set; }
    /// <summary>
    /// Start and restart replace the context instead of clearing it, so detected or selected
    /// instruments from an earlier run never carry over.
    /// </summary>
    public PairingFlowContext Context { get; private set; } = new PairingFlowContext();

    public AndroidRoutingStrategy(
        INavigationService navigationService,
        ITroubleshootingFacade troubleshootingFacade,
        ITurnBluetoothOnFacade turnBluetoothOnFacade,
        IAppMessagingCenter appMessagingCenter,
        IBluetoothOffSubscriber bluetoothOffSubscriber,
        INoBluetoothPermissionFacade noBluetoothPermissionFacade,
        IPairingSessionLogger pairingSessionLogger,
        IRequestLocationFacade requestLocationFacade,
        IAppLogger<AndroidRoutingStrategy> logger,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _navigationService = navigationService;
        _troubleshootingFacade = troubleshootingFacade;
        _turnBluetoothOnFacade = turnBluetoothOnFacade;
        _appMessagingCenter = appMessagingCenter;
        _bluetoothOffSubscriber = bluetoothOffSubscriber;
        _noBluetoothPermissionFacade = noBluetoothPermissionFacade;
        _pairingSessionLogger = pairingSessionLogger;
        _requestLocationFacade = requestLocationFacade;
        _logger = logger;
        _performanceMeasurementService = performanceMeasurementService;
        CurrentStep = AndroidStep.Initial;

        // Example: at Initial, GoNextAsync sets PairWithNewHearingAids and shows the pair page;
        // the next call sets LocationCheckBeforePairing and starts the location facade. The
        // Detection and SelectedHearingAidsCheck entries reuse the same generation and brand
        // check.
        _goNextFactory = new Dictionary<AndroidStep, Func<Task>>
        {
            {
                AndroidStep.Initial, () => HandleGoNext(
                    AndroidStep.PairWithNewHearingAids,
                    ShowPairWithHearingAidsView)
            },
            {
                AndroidStep.PairWithNewHearingAids, () => HandleGoNext(
                    AndroidStep.LocationCheckBeforePairing,
                    CheckLocationBeforePairing)
            },
            {
                AndroidStep.LocationCheckBeforePairing, () => HandleGoNext(
                    AndroidStep.BluetoothPermissionCheck,
                    CheckBluetoothPermissionAsync)
            },
            {
                AndroidStep.BluetoothPermissionCheck, () => HandleGoNext(
                    AndroidStep.BluetoothStateCheck,
                    CheckBluetoothStateAsync)
            },
            {
                AndroidStep.BluetoothStateCheck, () => HandleGoNext(
                    AndroidStep.BatteriesCheck,
                    ShowCheckBeforePairingView)
            },
            {
                AndroidStep.BatteriesCheck, () => HandleGoNext(
                    AndroidStep.RestartHearingAids,
                    ShowRestartHearingAidsView)
            },
            {
                AndroidStep.RestartHearingAids, () => HandleGoNext(
                    AndroidStep.Detection,
                    ShowDetectingHearingAidsView)
            },
            {
                AndroidStep.Detection, () => HandleGoNext(
                    AndroidStep.UnsupportedHearingAidsCheck,
                    CheckGenerationAndBrand)
            },
            {
                AndroidStep.UnsupportedHearingAidsCheck, () => HandleGoNext(
                    AndroidStep.DetectedHearingAidsCheck,
                    CheckDetectedInstruments)
            },
            {
                AndroidStep.DetectedHearingAidsCheck, () => HandleGoNext(
                    AndroidStep.DetectionConfirmation,
                    ShowConfirmHearingAidsViewAsync)
            },
            {
                AndroidStep.IsInstrumentsGroupCompletedCheck, () =>
                    HandleGoNext(
                        AndroidStep.CloseCompanionNotFound,
                        CloseCompanionNotFoundAndGoNext)
            },
            {
                AndroidStep.CloseCompanionNotFound, () => HandleGoNext(
                    AndroidStep.Troubleshooting,
                    () => StartTroubleshootingRoutingFlow(RestartFlowAsync))
            },
            {
                AndroidStep.DetectionConfirmation, () => HandleGoNext(
                    AndroidStep.SelectedHearingAidsCheck,
                    CheckSelectedHearingInstruments)
            },
            {
                AndroidStep.SelectedHearingAidsCheck, () =>
                    HandleGoNext(
                        AndroidStep.SelectedHearingAidsValidation,
                        CheckGenerationAndBrand)
            },
            {
                AndroidStep.SelectedHearingAidsValidation,
                () => HandleGoNext(
                    AndroidStep.BeforeConnection,
                    ValidateSelectedHearingAidsCompletion)
            },
            {
                AndroidStep.BeforeConnection,
                () => HandleGoNext(
                    AndroidStep.Connection,
                    ShowConnectingView)
            },
            {
                AndroidStep.Connection, () => HandleGoNext(
                    AndroidStep.Troubleshooting,
                    NavigateAfterConnection)
            }
        };

        // Going back sets an earlier step and replays the forward entry for that step. Example:
        // from RestartHearingAids, back sets BluetoothStateCheck, whose forward entry moves to
        // BatteriesCheck and shows the batteries page again.
        _goBackFactory = new Dictionary<AndroidStep, Func<Task>>
        {
            {AndroidStep.LocationCheckBeforePairing, () => HandleGoBack(AndroidStep.Initial)},
            {AndroidStep.BluetoothStateCheck, () => HandleGoBack(AndroidStep.PairWithNewHearingAids)},
            {AndroidStep.BatteriesCheck, () => HandleGoBack(AndroidStep.Initial)},
            {AndroidStep.RestartHearingAids, () => HandleGoBack(AndroidStep.BluetoothStateCheck)},
            {AndroidStep.DetectedHearingAidsCheck, () => HandleGoBack(AndroidStep.BluetoothStateCheck)},
            {AndroidStep.SelectedHearingAidsCheck, () => HandleGoBack(AndroidStep.DetectedHearingAidsCheck)},
            {AndroidStep.Troubleshooting, () => HandleGoBack(AndroidStep.BeforeConnection)}
        };
    }

    /// <summary>
    /// UnSubscribe right after initializing drops any leftover subscription for this id; watching
    /// Bluetooth only begins at the state check.
    /// </summary>
    public Task StartFlowAsync(Func<Task> completionHandler)
    {
        _pairingFlowCompletionHandler = completionHandler;
        _bluetoothOffSubscriber.InitializeSubscriptions();
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        Context = new PairingFlowContext();
        CurrentStep = AndroidStep.Initial;
        return GoNextAsync();
    }

    /// <summary>
    /// Unlike StartFlowAsync, keeps the completion handler and does not initialize subscriptions
    /// again.
    /// </summary>
    public Task RestartFlowAsync()
    {
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        Context = new PairingFlowContext();
        CurrentStep = AndroidStep.Initial;
        return GoNextAsync();
    }

    /// <summary>
    /// The completion handler is awaited before the logger stops, subscriptions are disposed and
    /// the flow's pages are removed. After this, only StartFlowAsync calls InitializeSubscriptions
    /// again.
    /// </summary>
    public async Task FinishFlowAsync()
    {
        _pairingSessionLogger.LogPairingSessionCompleted();

        if (_pairingFlowCompletionHandler is not null)
        {
            await _pairingFlowCompletionHandler.Invoke();
        }

        _pairingSessionLogger.Stop();
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        _bluetoothOffSubscriber.DisposeSubscriptions();
        await _navigationService.RemovePagesAsync(_navigationTag);
    }

    public Task GoNextAsync()
    {
        // TryGetValue leaves handler null for a step with no entry, which leads to the exception
        // below.
        _goNextFactory.TryGetValue(CurrentStep, out var handler);
        if (handler is not null)
        {
            return handler.Invoke();
        }

        throw new InvalidOperationException($"GoNextAsync is not supported in current state: {CurrentStep}");
    }

    public async Task GoBackToAsync()
    {
        // A zero timeout makes WaitAsync return false at once instead of waiting while another
        // call holds the slot.
        var canEnter = await _goBackToGuard.WaitAsync(0);
        if (!canEnter)
        {
            _logger.Warning("GoBackToAsync is already running.");
            return;
        }

        try
        {
            _goBackFactory.TryGetValue(CurrentStep, out var func);

            if (func is null)
            {
                throw new InvalidOperationException($"GoBackToAsync is not supported in current state: {CurrentStep}");
            }

            await func.Invoke();
        }
        finally
        {
            // Released in finally so an exception from a missing entry or from the replayed action
            // cannot leave the guard held. Calls made during the replay, including awaited
            // navigation, are dropped.
            _goBackToGuard.Release();
        }
    }

    private Task HandleGoNext(AndroidStep nextStep, Func<Task> task)
    {
        // The step is set before the action runs, so an action that calls GoNextAsync to skip
        // ahead continues from the new step.
        CurrentStep = nextStep;
        return task.Invoke();
    }

    private Task HandleGoBack(AndroidStep nextStep)
    {
        // Going back reuses the forward table: GoNextAsync runs the entry of the step just set.
        CurrentStep = nextStep;
        return GoNextAsync();
    }

    private Task ShowPairWithHearingAidsView()
    {
        _performanceMeasurementService
            .StartOrContinueMeasurement(ConnectivityPerformanceSensor.SensorName,
                ConnectivityPerformanceSensor.SensorId)
            .RecordStep("Starting pairing flow", SensorExecutionMode.Sequential);
        // Returning to the start drops the Bluetooth watch; the later state check subscribes
        // again.
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        return _navigationService.GoBackToAsync<PairWithHearingAidsViewModel>(_navigationTag);
    }

    private Task ShowCheckBeforePairingView()
    {
        return _navigationService.GoBackToAsync<CheckTheBatteriesViewModel>(_navigationTag);
    }

    private Task ShowRestartHearingAidsView()
    {
        return _navigationService.NavigateToAsync<RestartHearingAidsViewModel>(_navigationTag);
    }

    private Task ShowDetectingHearingAidsView()
    {
        return _navigationService.NavigateToAsync<DetectingHearingAidsViewModel>(_navigationTag);
    }

    private Task ShowConnectingView()
    {
        return _navigationService.NavigateToAsync<ConnectingToHearingAidsViewModel>(_navigationTag);
    }

    private async Task ShowConfirmHearingAidsViewAsync()
    {
        await _navigationService.NavigateToAsync<ConfirmHearingAidsViewModel>(_navigationTag);
        // Null detected instruments skip the dialog. For an incomplete group, the continue action
        // marks the companion as confirmed, closes the dialog and resets the step. The next
        // GoNextAsync from the confirm page then goes to SelectedHearingAidsCheck.
        if (Context.DetectedInstruments is not null && !Context.DetectedInstruments.IsGroupComplete())
        {
            await ShowCompanionNotFoundAsync(async () =>
            {
                Context.IsCompanionNotFoundConfirmed = true;
                await TryCloseCompanionNotFound();
                CurrentStep = AndroidStep.DetectionConfirmation;
            });
        }
    }

    private async Task ShowCompanionNotFoundAsync(Func<Task> continueAction)
    {
        // This step tells TryCloseCompanionNotFound that the dialog is on top. GoNextAsync from
        // here moves to CloseCompanionNotFound, which closes the dialog and starts
        // troubleshooting. The second callback below pops the dialog and restarts the whole flow.
        CurrentStep = AndroidStep.IsInstrumentsGroupCompletedCheck;
        var parameter = new CompanionNotFoundViewModelParameter(continueAction,
            async () =>
            {
                await _navigationService.GoBackAsync(_navigationTag);
                await RestartFlowAsync();
            });
        await _navigationService.NavigateToAsync<CompanionNotFoundViewModel, CompanionNotFoundViewModelParameter>(
            _navigationTag, parameter);
    }

    private Task CheckLocationBeforePairing()
    {
        // At this point CurrentStep is LocationCheckBeforePairing, so the GoNextAsync callback
        // moves on to the Bluetooth permission check.
        var requestLocationParameter = new RequestLocationParameter(
            LocationRequestSource.Pairing,
            GoNextAsync,
            FinishFlowAsync,
            RestartFlowAsync);

        return _requestLocationFacade.Start(requestLocationParameter);
    }

    private async Task CheckBluetoothPermissionAsync()
    {
        // Only a pending NoBluetoothPermission message opens the permission facade. Its continue
        // callback, like the else branch, moves to BluetoothStateCheck.
        if (_appMessagingCenter.HasMessageWithId(AppMessageId.NoBluetoothPermission))
        {
            var completionHandler = new CompletionHandler(GoNextAsync, RestartFlowAsync);
            await _noBluetoothPermissionFacade.Start(completionHandler);
        }
        else
        {
            await GoNextAsync();
        }
    }

    private async Task CheckBluetoothStateAsync()
    {
        // Subscribing before the check means any later Bluetooth-off event, on any later step,
        // reaches OnBluetoothStateChanged until something unsubscribes this id.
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

    private async Task<Unit> OnBluetoothStateChanged(bool isBluetoothOff)
    {
        // Events reporting Bluetooth on are ignored. The companion dialog, if open, is closed
        // before the turn-on flow starts.
        if (isBluetoothOff)
        {
            await TryCloseCompanionNotFound();
            await StartBluetoothOnFlowAsync();
        }

        return Unit.Default;
    }

    private Task CheckGenerationAndBrand()
    {
        // The flag is read from the context here and never set in this class. When it is false the
        // step is skipped.
        if (!Context.IsUnsupportedHiDetected)
        {
            return GoNextAsync();
        }

        return _navigationService.NavigateToAsync<UnsupportedHearingAidsViewModel>(_navigationTag);
    }

    private Task CheckDetectedInstruments()
    {
        // With no detected instruments there is nothing to confirm, so troubleshooting starts and
        // restarts the flow when it is cancelled.
        if (Context.DetectedInstruments is not null)
        {
            return GoNextAsync();
        }

        return StartTroubleshootingRoutingFlow(RestartFlowAsync);
    }

    private Task CheckSelectedHearingInstruments()
    {
        // When instruments were already chosen, the selection page is skipped.
        if (Context.SelectedInstruments is not null)
        {
            return GoNextAsync();
        }

        return _navigationService.NavigateToAsync<SelectHearingAidsViewModel>(_navigationTag);
    }

    private Task ValidateSelectedHearingAidsCompletion()
    {
        // Example: a group with one instrument, already confirmed on the confirm page, goes
        // straight to BeforeConnection and the connecting page. If not yet confirmed, the dialog's
        // continue action resets to SelectedHearingAidsValidation and calls GoNextAsync, which
        // also reaches BeforeConnection.
        if (Context.IsCompanionNotFoundConfirmed || Context.DetectedInstruments?.IsGroupComplete() == true)
        {
            return GoNextAsync();
        }

        return ShowCompanionNotFoundAsync(async () =>
        {
            Context.IsCompanionNotFoundConfirmed = true;
            await TryCloseCompanionNotFound();
            CurrentStep = AndroidStep.SelectedHearingAidsValidation;
            await GoNextAsync();
        });
    }

    private Task NavigateAfterConnection()
    {
        // When not connected, the cancel callback is GoBackToAsync. From Troubleshooting it maps
        // to BeforeConnection, which replays the connecting page.
        if (!Context.AreHearingAidsConnected)
        {
            CurrentStep = AndroidStep.Troubleshooting;
            return StartTroubleshootingRoutingFlow(GoBackToAsync);
        }

        return FinishFlowAsync();
    }

    private Task StartTroubleshootingRoutingFlow(Func<Task> onFinishedAction)
    {
        // The same action serves as both the finished and the cancelled callback.
        var onCancelledAction = onFinishedAction;

        // Ending troubleshooting resumes at the RestartHearingAids entry, which moves to Detection
        // and shows the detecting page.
        async Task OnTroubleshootingEndedAction()
        {
            CurrentStep = AndroidStep.RestartHearingAids;
            await GoNextAsync();
        }

        // The last three slots receive FinishFlowAsync, RestartFlowAsync and FinishFlowAsync.
        var notifications = new TroubleshootingNotifications(
            onCancelledAction,
            OnTroubleshootingEndedAction,
            FinishFlowAsync,
            RestartFlowAsync,
            FinishFlowAsync);

        return _troubleshootingFacade.Start(new TroubleshootingParameter(
            notifications,
            TroubleshootingSolution.PairingConnectivityIssues
        ));
    }

    private async Task StartBluetoothOnFlowAsync()
    {
        // Unsubscribing avoids repeated off events while the turn-on flow shows. Setting
        // BluetoothStateCheck makes the GoBackToAsync callback go back to PairWithNewHearingAids.
        // That replays the location, permission and state checks, and the state check subscribes
        // again.
        _bluetoothOffSubscriber.UnSubscribe(_bluetoothSubscriptionId);
        CurrentStep = AndroidStep.BluetoothStateCheck;
        var turnBluetoothOnParameter = new TurnBluetoothOnParameter(GoBackToAsync, FinishFlowAsync, null);
        await _turnBluetoothOnFacade.Start(turnBluetoothOnParameter);
    }

    private async Task TryCloseCompanionNotFound()
    {
        // Pops a page only while the companion dialog is known to be on top, so no other page of
        // the flow is removed.
        if (CurrentStep == AndroidStep.IsInstrumentsGroupCompletedCheck)
        {
            await _navigationService.GoBackAsync(_navigationTag);
        }
    }

    private async Task CloseCompanionNotFoundAndGoNext()
    {
        // The step is already CloseCompanionNotFound, so GoNextAsync moves to Troubleshooting, and
        // cancelling there restarts the flow.
        await _navigationService.GoBackAsync(_navigationTag);
        await GoNextAsync();
    }
}
