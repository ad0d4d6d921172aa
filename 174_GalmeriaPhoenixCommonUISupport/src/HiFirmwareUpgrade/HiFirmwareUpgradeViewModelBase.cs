/*
 * Base view model for a firmware upgrade page that detects instruments on the left and right
 * sides, shows their upgrade state and starts upgrades over a chosen communication medium.
 * Initialize builds the medium command and starts either from given serial numbers or from the
 * connected instruments. Events from the instrument upgrade support then update
 * DetectedInstruments, the per-side connection states in Header and the status messages. Success,
 * error and abort events are handled after a two-second dispatcher delay, while detection and
 * progress events are handled at once. Derived classes supply the start, continuation and naming
 * steps and can hook in before update, reconnect and detection.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.Common;
using Galmeria.Phoenix.CommonUI.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;

public abstract class HiFirmwareUpgradeViewModelBase : PhoenixViewModelBase, IFirmwareUpgradeViewModel, ILoggable
{
    /// <summary>
    /// Two-step flow for the Update and ContinueUpdate commands. Update is the first member, so it
    /// is the default value a new instance starts in. PreUpdate is entered when settings can't be
    /// restored, and only ContinueUpdate returns to Update.
    /// </summary>
    private enum InternalStep
    {
        Update,
        PreUpdate
    }

    private readonly Lazy<IViewController> viewController;
    /// <summary>
    /// Starts as Update, the enum default. UpdateCanRestoreSettings moves it to PreUpdate, and
    /// ContinueUpdate moves it back.
    /// </summary>
    private HiFirmwareUpgradeViewModelBase.InternalStep currentStep;

    protected readonly Lazy<IStatusMessagesBuilder> statusMessagesBuilder;
    private readonly HiFirmwareInformationData.Factory hiFirmwareInformationDataFactory;
    private readonly Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport;
    private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
    private readonly Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler;
    private readonly Lazy<ITimerProvider> timerProvider;
    private readonly ITelririaProgrammerManager telririaProgrammerManager;
    private readonly Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager;
    private readonly Lazy<IUsageLoggingCommon> usageLogger;
    private readonly Lazy<IConnectManager> connectManager;

    /// <summary>
    /// Loaded in Initialize. TimeLeftFormatted uses it with a null-forgiving operator, so
    /// Initialize must run before the estimated time is read.
    /// </summary>
    private string? totalTimeLeftFormat;
    /// <summary>
    /// Set when the upgrade support reports an instrument on the wrong side. UpdateGeneralMessage
    /// reads it, and StartFromDetection clears it before each new detection.
    /// </summary>
    private bool hiDetectedOnWrongSide;
    /// <summary>
    /// Set the first time a detection is started from this page. It is never reset here, so from
    /// then on ShouldContinueFlow returns false for the rest of this instance's life.
    /// </summary>
    private bool detectInUpgradePerformed;

    protected Lazy<ISelectionSupport> SelectionSupport { get; }
    protected Lazy<IInstrumentFirmwareUpgradeSupport> InstrumentFirmwareUpgradeSupport { get; }

    public UICommand? UpdateCommand { get; set; }
    public UICommand? ContinueUpdateCommand { get; set; }
    public UICommand? FirmwareInformationCommand { get; set; }
    public UICommand? ReconnectCommand { get; set; }

    public EnumHierarchicalUICommand<UpgradeCommunicationMedium>? Mediums { get; set; }

    /// <summary>
    /// Holds the tab label and graphic, plus the per-side State map that UpdateConnectionState
    /// writes. It is created in the constructor, so it is non-null before any event handler runs.
    /// </summary>
    public TabHeaderHIDataItem? Header
    {
        get => GetBackingValue<TabHeaderHIDataItem?>();
        private set => SetBackingValue(value);
    }

    /// <summary>
    /// When non-null, the page runs in the forced scenario: Initialize starts from these serial
    /// numbers instead of from the connected instruments.
    /// </summary>
    public Sideable<string>? DetectedSerialNumbers { get; set; }

    /// <summary>
    /// Left and right slots, each holding the data for one detected instrument or null. The setter
    /// refreshes all derived UI properties only when the reference actually changes.
    /// </summary>
    public ObservableSideable<HiFirmwareInformationData>? DetectedInstruments
    {
        get => GetBackingValue<ObservableSideable<HiFirmwareInformationData>?>();
        private set
        {
            if (SetBackingValue(value)) NotifyUi();
        }
    }

    /// <summary>
    /// Built anew on each read by GetInstrumentsSource. NotifyUi raises a change for it so bindings
    /// pick up the new object.
    /// </summary>
    public ObservableSideable<HiFirmwareInformationData>? InstrumentsSource => GetInstrumentsSource();

    /// <summary>
    /// True only when no side holds an instrument and no detection is running. This keeps the empty
    /// state hidden while a detection is still in progress.
    /// </summary>
    public bool IsNoInstrumentDetected => DetectedInstruments?.HasAny != true && !IsDetecting;

    public bool IsDetecting
    {
        get => GetBackingValue<bool>();
        private set
        {
            if (SetBackingValue(value)) NotifyUi();
        }
    }

    /// <summary>
    /// True while at least one side reports an InProgress status. It is false when the collection
    /// is empty or null.
    /// </summary>
    public bool IsUpgrading
    {
        get => DetectedInstruments?.Any(hi => hi.UpdateStatus == HIUpgradeStatus.InProgress) ?? false;
    }

    public string TotalEstimatedTimeFormatted => TimeLeftFormatted();
    public bool IsIdle => !IsUpgrading && !IsDetecting;
    /// <summary>
    /// True only when at least one instrument had an upgrade and every upgraded instrument has
    /// ended, whether in success or failure.
    /// </summary>
    public bool AllFinished => IsAllFinished();

    public bool AnyDetected => DetectedInstruments?.Any(hivm => hivm.UpdateStatus == HIUpgradeStatus.Detected) ?? false;

    public bool AnyFailed => DetectedInstruments?.Any(x => x.UpdateStatus == HIUpgradeStatus.UpdateFailed) ?? false;

    public bool IsUpdateStep => currentStep == HiFirmwareUpgradeViewModelBase.InternalStep.Update;

    public IUIDataItem? HeaderMessage
    {
        get => GetBackingValue<IUIDataItem?>();
        private set => SetBackingValue(value);
    }

    public IUIDataItem? GeneralMessage
    {
        get => GetBackingValue<IUIDataItem?>();
        set => SetBackingValue(value);
    }

    public bool IsSelectedMediumSupported
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public bool CanRestoreSettings
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public UIDataItem? OutcomeMessage
    {
        get => GetBackingValue<UIDataItem?>();
        set => SetBackingValue(value);
    }

    public UIDataItem? Troubleshoot
    {
        get => GetBackingValue<UIDataItem?>();
        set => SetBackingValue(value);
    }

    public HierarchicalUIData ReleaseNotes => GetReleaseNotes();

    /// <summary>
    /// True when some instrument still has an upgrade available and remains in the Detected state.
    /// ConfirmClosing and UpdateCanRestoreSettings both depend on it.
    /// </summary>
    public bool HasUpdateableItem => DetectedInstruments?.Any(hi => hi.UpgradeAvailable && hi.UpdateStatus == HIUpgradeStatus.Detected) ?? false;

    /// <summary>
    /// Set once in Initialize from the upgrade mode. Only OnlineFirst counts as online.
    /// </summary>
    public bool IsOnlineUpdateSelected
    {
        get => GetBackingValue<bool>();
        private set => SetBackingValue(value);
    }

    /// <summary>
    /// Set after each completed detection. See OnInstrumentDetectionStatusChanged for the exact
    /// rule.
    /// </summary>
    public bool IsOfflineUpdateUnavailable
    {
        get => GetBackingValue<bool>();
        private set => SetBackingValue(value);
    }

    public bool IsAnyDetectedInstrumentFittingInTheChargerCapable
    {
        get => GetBackingValue<bool>();
        private set => SetBackingValue(value);
    }

    public Sideable<bool>? IsInstrumentFittingInTheChargerCapable
    {
        get => GetBackingValue<Sideable<bool>?>();
        private set => SetBackingValue(value);
    }

    /// <summary>
    /// Stores the injected services and creates an empty DetectedInstruments and Header. This way
    /// the properties that dereference them with null-forgiving operators are usable before
    /// Initialize runs.
    /// </summary>
    protected HiFirmwareUpgradeViewModelBase(
        IViewModelSupport viewModelSupport,
        Lazy<IViewController> viewController,
        Lazy<IStatusMessagesBuilder> statusMessagesBuilder,
        Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
        HiFirmwareInformationData.Factory hiFirmwareInformationDataFactory,
        Lazy<IInstrumentFirmwareUpgradeSupport> instrumentFirmwareUpgradeSupport,
        Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
        Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager,
        Lazy<ITimerProvider> timerProvider,
        ITelririaProgrammerManager telririaProgrammerManager,
        Lazy<IUsageLoggingCommon> usageLogger,
        Lazy<IConnectManager> connectManager,
        ILogging? logging = null) : base(viewModelSupport)
    {
        this.SelectionSupport = selectionSupport;
        this.viewController = viewController;
        this.statusMessagesBuilder = statusMessagesBuilder;
        this.communicationDevicesProvider = communicationDevicesProvider;
        this.hiFirmwareInformationDataFactory = hiFirmwareInformationDataFactory;
        this.firmwareUpgradeSupport = firmwareUpgradeSupport;
        this.smartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;
        this.spokenNotificationDduPackageManager = spokenNotificationDduPackageManager;
        this.timerProvider = timerProvider;
        this.telririaProgrammerManager = telririaProgrammerManager;
        this.usageLogger = usageLogger;
        this.connectManager = connectManager;
        this.Logging = logging;

        SelectionSupport = selectionSupport;
        InstrumentFirmwareUpgradeSupport = instrumentFirmwareUpgradeSupport;

        // Initialize replaces this with a fresh collection. Creating it here keeps
        // DetectedInstruments non-null from construction on.
        DetectedInstruments = new ObservableSideable<HiFirmwareInformationData>();

        Header = new TabHeaderHIDataItem { LabelKey = "String.FirmwareUpgrade.Hi.TabLabel", GraphicKey = "Path.FirmwareUpgrader.HI" };
    }

    protected override void AddCommands()
    {
        // Builds the four page commands. Update and Reconnect are shown under exclusive conditions
        // (see IsUpdateCommandAvailable), and ContinueUpdate is shown only in the PreUpdate step.
        base.AddCommands();

        var updateCommand = new UICommand(Update, CanUpdate, IsUpdateCommandAvailable)
        {
            Id = "Update",
            LabelKey = "String.FirmwareUpgrade.Update",
            IsPreferred = true
        };
        this.UpdateCommand = updateCommand;

        var continueUpdateCommand = new UICommand(ContinueUpdate, CanContinueUpdate, IsContinueUpdateCommandAvailable)
        {
            Id = "ContinueUpdate",
            LabelKey = "String.FirmwareUpgrade.ContinueUpdate",
            IsPreferred = true
        };
        this.ContinueUpdateCommand = continueUpdateCommand;

        // Has no availability predicate, so only its can-execute rule,
        // CanExecuteFirmwareInformationCommand, governs it.
        var firmwareInformationCommand = new UICommand(DisplayFirmwareInformation, CanExecuteFirmwareInformationCommand)
        {
            Id = nameof(DisplayFirmwareInformation),
            LabelKey = "String.FirmwareUpgrade.ReleaseInformation"
        };
        this.FirmwareInformationCommand = firmwareInformationCommand;

        var reconnectCommand = new UICommand(Reconnect, CanReconnect, IsReconnectCommandAvailable)
        {
            Id = "Reconnect",
            LabelKey = "String.FirmwareUpgrade.HiUpgrade.Reconnect.Label",
            IsPreferred = true
        };
        this.ReconnectCommand = reconnectCommand;
    }

    private bool CanExecuteFirmwareInformationCommand()
    {
        // Release information can be shown only when some instrument has an available version,
        // nothing is detecting or upgrading, and the selected medium suits the detected
        // instruments.
        return (DetectedInstruments?.Any(x => x.HasAvailableVersion) ?? false) && IsIdle && IsSelectedMediumSupported;
    }

    protected virtual bool CanUpdate()
    {
        // Each can-execute query also raises a change for the estimated time. The total time label
        // is therefore refreshed whenever the command state is re-evaluated.
        RaisePropertyChanged(nameof(TotalEstimatedTimeFormatted), nameof(CanUpdate));
        return (DetectedInstruments?.Any(x => x.UpgradeAvailable) ?? false) && IsIdle && IsSelectedMediumSupported;
    }

    protected virtual bool IsUpdateCommandAvailable()
    {
        // Hidden once some instrument failed and all upgraded instruments have ended. In exactly
        // that case IsReconnectCommandAvailable is true, so Reconnect takes the place of Update.
        return IsUpdateStep && !(AnyFailed && AllFinished);
    }

    private bool CanContinueUpdate()
    {
        // Requires the PreUpdate step in addition to the normal update conditions.
        return currentStep == HiFirmwareUpgradeViewModelBase.InternalStep.PreUpdate && CanUpdate();
    }

    private bool IsContinueUpdateCommandAvailable()
    {
        return !IsUpdateStep;
    }

    protected virtual void ContinueUpdate()
    {
        // Leaving PreUpdate hides ContinueUpdate and shows Update again. The message about
        // settings that can't be restored is cleared.
        this.currentStep = HiFirmwareUpgradeViewModelBase.InternalStep.Update;
        GeneralMessage = null;
        NotifyUi();
    }

    private bool CanReconnect()
    {
        return IsIdle && IsSelectedMediumSupported;
    }

    protected virtual bool IsReconnectCommandAvailable()
    {
        // This is the same condition Update excludes, so the two commands never appear together in
        // the Update step.
        return AnyFailed && AllFinished;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Format string taking two arguments, whole minutes and remaining seconds.
        // TimeLeftFormatted fills it in.
        totalTimeLeftFormat = GetLocalizedString("String.FirmwareUpgrade.TotalEstimatedTime.Format(Min.Sec)");
        IsOnlineUpdateSelected = firmwareUpgradeSupport.Value.GetUpdateMode() == UpdateMode.OnlineFirst;

        // Replaces the collection created in the constructor, so every initialization starts with
        // no detected instruments.
        DetectedInstruments = new ObservableSideable<HiFirmwareInformationData>();

        IsSelectedMediumSupported = true;
        CanRestoreSettings = true;

        //Set in the first step of the upgrade process so it can enable/disable the temporary fitting mode
        smartSpeakerModuleEventHandler.Value.IsSpecialHandling = true;

        //Store package info temporary, so change in package info made by this fw upgrade won't affect finish data (this data will be determined in last fw upgrade step)
        spokenNotificationDduPackageManager.Value.StoreCurrentPackageInfoInFwUpgradeTemporaryData(ActiveFittingSessionId);

        // Both sides start as Disconnected and IsDetecting as true. The page shows a running
        // detection until the first non-InProgress detection event arrives.
        UpdateConnectionState(ConnectionState.Disconnected);
        IsDetecting = true;

        // Must come before the start calls. Detection events reach SetMessages, which reads
        // Mediums.SelectedValue with a null-forgiving operator.
        InitializeMediumWithoutDetection();

        // In the forced scenario the upgrade starts from the given serial numbers. Otherwise the
        // derived class decides how to start from connected instruments.
        if (IsForcedScenario)
        {
            InstrumentFirmwareUpgradeSupport.Value.StartWithDetected(DetectedSerialNumbers);
        }
        else
        {
            StartWithConnected(InstrumentFirmwareUpgradeSupport.Value);
        }
        // Computes the charger-fitting flags for whatever DetectedInstruments holds at this point.
        // They are recomputed after each completed detection.
        UpdateIsFittingInTheChargerCapable();
    }

    protected abstract void StartWithConnected(IInstrumentFirmwareUpgradeSupport instrumentFirmwareUpgradeSupport);

    protected abstract void ContinueFlow();

    /// <summary>
    /// Returns false while some instrument still waits in Detected with an upgrade available.
    /// </summary>
    public override bool ConfirmClosing() => !HasUpdateableItem;

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // Wrapper handlers are subscribed here for success, error and abort. UnsubscribeFromEvents
        // removes the same method groups, so each subscription is undone.
        InstrumentFirmwareUpgradeSupport.Value.InstrumentDetectionStatusChanged += OnInstrumentDetectionStatusChanged;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeSucceeded += OnInstrumentUpgradeSucceededWrapper;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeProgressChanged += OnInstrumentUpgradeProgressChanged;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeError += OnInstrumentUpgradeErrorWrapper;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeCloudCommunicationOccurred += OnInstrumentUpgradeCloudCommunicationOccurred;
        InstrumentFirmwareUpgradeSupport.Value.BondingListBackupFailed += OnBondingListBackupFailed;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeAborted += OnInstrumentUpgradeAbortedWrapper;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentDetectedOnWrongSide += OnInstrumentDetectedOnWrongSide;
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        InstrumentFirmwareUpgradeSupport.Value.InstrumentDetectionStatusChanged -= OnInstrumentDetectionStatusChanged;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeSucceeded -= OnInstrumentUpgradeSucceededWrapper;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeProgressChanged -= OnInstrumentUpgradeProgressChanged;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeError -= OnInstrumentUpgradeErrorWrapper;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeCloudCommunicationOccurred -= OnInstrumentUpgradeCloudCommunicationOccurred;
        InstrumentFirmwareUpgradeSupport.Value.BondingListBackupFailed -= OnBondingListBackupFailed;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentUpgradeAborted -= OnInstrumentUpgradeAbortedWrapper;
        InstrumentFirmwareUpgradeSupport.Value.InstrumentDetectedOnWrongSide -= OnInstrumentDetectedOnWrongSide;
    }

    public override bool IsBusy()
    {
        // Adds detection and upgrading to the base busy state.
        return base.IsBusy() || !IsIdle;
    }

    public virtual void OnDialogHostClosed()
    {
        // Ends the upgrade session and pending cloud requests first. It then restores the package
        // data stored in Initialize, so later steps see the data from before the upgrade.
        InstrumentFirmwareUpgradeSupport.Value.CloseUpgradeSession();
        InstrumentFirmwareUpgradeSupport.Value.CancelAllCloudRequests();
        spokenNotificationDduPackageManager.Value.RestoreFwUpgradeTemporaryDataToCurrentData(ActiveFittingSessionId);

        // Checks the session's instruments for a smart speaker module whose fitting level differs
        // from the configuration's fitting level value. If any differ, all available sides are
        // disconnected and the handler's disconnected-side list is cleared. The branches below are
        // tried in order, and at most one of them runs.
        if (SelectionSupport.Value.Instruments.Any(x => x.SmartSpeakerModuleData != null && Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.FittingLevelValue(x.InstrumentId) != x.SmartSpeakerModuleData.FittingLevel))
        {
            connectManager.Value.Disconnect(ActiveFittingSessionId, SelectionSupport.Value.AvailableSides.ToArray(), false, false, false);
            ClearSmartSpeakerEventDisconnectedSides();
        }
        else if (smartSpeakerModuleEventHandler.Value.DisconnectedSides.Any())
        {
            //In case of session start, we must disconnect smart speaker to enable its startup on each side
            connectManager.Value.Disconnect(ActiveFittingSessionId, SelectionSupport.Value.AvailableSides.ToArray(), false, false, false);
        }
        else if (ShouldContinueFlow())
        {
            // Only reached when no smart speaker handling applies and ShouldContinueFlow holds: no
            // forced scenario, no detection started here, and every session instrument was
            // detected and upgraded successfully.
            ClearSmartSpeakerEventDisconnectedSides();
            //Used to lock office to prevent right instrument change to unsupported medium, W-71858
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Added });

            ContinueFlow();
        }
        else if (ShouldRequestNotification())
        {
            ClearSmartSpeakerEventDisconnectedSides();
            // Reached only when continuing the flow was rejected, at least one upgrade occurred,
            // and every detected serial belongs to the session.
            RequestConnectNotification();
        }

        // Requires an upgrade to have occurred. Because of that, an empty collection returns false
        // even though All over it would be true.
        bool ShouldRequestNotification()
        {
            var serialNumbersFromSession = SelectionSupport.Value.Instruments.Select(x => x.SerialNumber).ToArray();
            return DetectedInstruments?.Any(x => x.UpgradeOccurred) == true
                && DetectedInstruments?.All(x => serialNumbersFromSession.Contains(x.Serial)) == true;
        }

        // Undoes the flag set in Initialize. This runs after whichever branch was taken, including
        // when none matched.
        smartSpeakerModuleEventHandler.Value.IsSpecialHandling = false;
    }

    private void OnInstrumentDetectionStatusChanged(object? sender, InstrumentDetectionStatusChangedEvent obj)
    {
        LogEvent();
        // An InProgress status only sets the header message. Instruments, connection states and
        // IsDetecting stay as they are until a final status arrives.
        if (obj.Status == DetectionStatus.InProgress)
        {
            SetMessages(obj.Status);
            return;
        }

        UpdateSideConnectionState(StrictSide.Left, obj);
        UpdateSideConnectionState(StrictSide.Right, obj);

        IsDetecting = false;

        // Offline upgrade is unavailable only in the forced scenario with online mode off, when at
        // least one instrument was detected and none of them has an upgrade. An empty detection
        // leaves the flag false.
        IsOfflineUpdateUnavailable =
            !IsOnlineUpdateSelected
            && IsForcedScenario
            && DetectedInstruments!.Any()
            && DetectedInstruments.All(x => !x.UpgradeAvailable);

        UpdateIsFittingInTheChargerCapable();

        // Messages come after the instrument and side updates. UpdateGeneralMessage inside
        // SetMessages reads the new DetectedInstruments to decide medium support and whether
        // settings can be restored.
        SetMessages(obj.Status);
        AfterDetectionStatusChanged();
    }

    protected virtual void UpdateSideConnectionState(StrictSide side, InstrumentDetectionStatusChangedEvent obj)
    {
        HiFirmwareInformationData? existingInstrument = side == StrictSide.Left ? DetectedInstruments!.Left : DetectedInstruments!.Right;
        HiDetectionData? detectedInstrument = side == StrictSide.Left ? obj.DetectedHIs?.Left : obj.DetectedHIs?.Right;

        // A side is replaced only if its current entry is missing or not InProgress or
        // UpdateFailed. A running or failed upgrade therefore keeps its data through a new
        // detection event. Otherwise the side gets fresh data, or null if that side wasn't
        // detected.
        if (existingInstrument?.UpdateStatus != HIUpgradeStatus.InProgress && existingInstrument?.UpdateStatus != HIUpgradeStatus.UpdateFailed)
        {
            DetectedInstruments![side] = detectedInstrument != null
                ? hiFirmwareInformationDataFactory(
                    detectedInstrument,
                    GetInstrumentName(detectedInstrument.InternalInstrumentModel, detectedInstrument.Style))
                : null;
        }

        // The header state is updated on both paths, including when the instrument entry was kept.
        UpdateConnectionState(ToConnectionState(obj, side), side);
    }

    protected abstract string GetInstrumentName(string internalInstrumentModel, string style);

    protected virtual void AfterDetectionStatusChanged()
    {
        // Hook for derived classes, run at the end of each completed detection. The default just
        // refreshes the derived properties.
        NotifyUi();
    }

    private void OnInstrumentUpgradeSucceededWrapper(object? sender, InstrumentUpgradeSucceededEvent obj)
    {
        // Handles the success event after a two-second delay on the dispatcher.
        WaitAndHandle(() => OnInstrumentUpgradeSucceeded(sender, obj), nameof(InstrumentUpgradeSucceededEvent));
    }

    protected virtual void OnInstrumentUpgradeSucceeded(object? sender, InstrumentUpgradeSucceededEvent obj)
    {
        LogEvent();
        UpdateConnectionState(ConnectionState.Connected, obj.Side);
        // The null-forgiving operators assume the side still holds an instrument when the delayed
        // handler runs.
        DetectedInstruments![obj.Side]!.UpdateSucceeded(true);

        GeneralMessage = null;
        // The outcome message is shown only once every upgraded instrument has ended. For a
        // binaural upgrade, the first success alone does not set it.
        if (AllFinished)
        {
            OutcomeMessage = new OutcomeMessageItem(CanRestoreSettings);
        }

        NotifyUi();
    }

    /// <summary>
    /// Not delayed. Each progress tick marks the side InProgress and advances that instrument's
    /// progress by the elapsed time.
    /// </summary>
    protected virtual void OnInstrumentUpgradeProgressChanged(object? sender, ProgressTimerEventArgs obj)
    {
        StrictSide side = obj.Side;

        UpdateConnectionState(ConnectionState.InProgress, side);
        DetectedInstruments![side]!.UpdateProgress(obj.ElapsedTime);
        GeneralMessage = null;
    }

    private void RequestConnectNotification()
    {
        PublishEvent(new RequestConnectNotificationAfterFirmwareUpgradeEvent());
    }

    private void OnInstrumentUpgradeErrorWrapper(object? sender, InstrumentUpgradeErrorEvent obj)
    {
        WaitAndHandle(() => OnInstrumentUpgradeError(sender, obj), nameof(InstrumentUpgradeErrorEvent));
    }

    protected virtual void OnInstrumentUpgradeError(object? sender, InstrumentUpgradeErrorEvent obj)
    {
        LogEvent();
        StrictSide side = obj.Side;
        UpgradeError error = obj.Error;

        // Only SideNotAssociatedWithSession marks the side Disconnected. Every other error keeps
        // it Connected.
        ConnectionState connectionState = error == UpgradeError.SideNotAssociatedWithSession
            ? ConnectionState.Disconnected
            : ConnectionState.Connected;

        UpdateConnectionState(connectionState, side);
        // Unlike the success handler, this tolerates a side whose instrument entry is missing.
        DetectedInstruments![side]?.UpdateFailed(error);

        UpdateTroubleshoot(side, error);

        GeneralMessage = null;

        NotifyUi();
    }

    private void OnInstrumentUpgradeAbortedWrapper(object? sender, InstrumentUpgradeAbortedEvent obj)
    {
        WaitAndHandle(() => OnInstrumentUpgradeAborted(sender, obj), nameof(InstrumentUpgradeAbortedEvent));
    }

    protected virtual void OnInstrumentUpgradeAborted(object? sender, InstrumentUpgradeAbortedEvent obj)
    {
        LogEvent();
        GeneralMessage = null;
        if (!IsDetecting)
        {
            // A detection already running is left alone. Otherwise detection restarts on the
            // currently selected medium.
            StartFromDetection(Mediums!.SelectedValue);
        }
    }

    /// <summary>
    /// Creates a new two-second dispatcher timer for each event, so two events get two independent
    /// timers. The timer is cleaned up before the handler runs, so each handler runs once. Events
    /// delayed this way are handled in the order their timers elapse.
    /// </summary>
    private void WaitAndHandle(Action handlerAction, string eventName)
    {
        var waitTimer = timerProvider.Value.CreateDispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal);
        waitTimer.Elapsed += (_, _) =>
        {
            waitTimer.Cleanup();
            handlerAction();
            this.Log().Debug($"{eventName} handled");
        };

        this.Log().Debug($"Delaying handling of {eventName}");
        waitTimer.Start();
    }

    protected virtual void UpdateGeneralMessageWithCannotRestoreHiSettings()
    {
        GeneralMessage = statusMessagesBuilder.Value.CreateStatusMessage(StatusType.CannotRestoreHiSettings);
    }

    private void UpdateTroubleshoot(StrictSide side, UpgradeError upgradeError)
    {
        // With no instrument on that side, the existing troubleshoot text stays as it is.
        if (DetectedInstruments![side] == null)
        {
            return;
        }

        // HI_VM_FAILURE gets a message built from the error and side. Every other error gets the
        // generic cannot-connect message. Only that message's description text is copied into the
        // troubleshoot item.
        IUIDataItem upgradeErrorMessageItem = upgradeError == UpgradeError.HI_VM_FAILURE
            ? statusMessagesBuilder.Value.CreateStatusMessage(upgradeError, side)
            : statusMessagesBuilder.Value.CreateStatusMessage(StatusType.InstrumentNotUpdatedCannotConnInstr);

        Troubleshoot = new UIDataItem
        {
            LabelKey = "String.FirmwareUpgrade.HiUpgrade.Troubleshoot",
            GraphicKey = "Private.Path.FirmwareUpgrade.Hi.Troubleshoot",
            Description = upgradeErrorMessageItem.Description?.ToString()
        };
    }

    private void OnInstrumentUpgradeCloudCommunicationOccurred(object? sender, InstrumentUpgradeCloudCommunicationOccurredEvent obj)
    {
        LogEvent();
        GeneralMessage = statusMessagesBuilder.Value.CreateStatusMessage(StatusType.CommunicatingWithServer);
    }

    private void OnInstrumentDetectedOnWrongSide(object? sender, InstrumentToUpdateDetectedOnWrongSideEvent obj)
    {
        LogEvent();
        // Only sets the flag. The warning appears the next time UpdateGeneralMessage runs.
        hiDetectedOnWrongSide = true;
    }

    private void OnBondingListBackupFailed(object? sender, BondingListBackupFailedEvent obj)
    {
        LogEvent();
        // A failed bonding list backup sets both sides to Connected.
        UpdateConnectionState(ConnectionState.Connected);
    }

    private void ClearSmartSpeakerEventDisconnectedSides()
    {
        if (smartSpeakerModuleEventHandler.Value.DisconnectedSides.Any())
        {
            // Resets the handler's list of disconnected sides to empty. This makes the second
            // branch of OnDialogHostClosed fail on any later check.
            smartSpeakerModuleEventHandler.Value.DisconnectedSides = Array.Empty<StrictSide>();
        }
    }

    private void InitializeMediumWithoutDetection()
    {
        IEnumerable<CommunicationMediumData> availableMediums = this.communicationDevicesProvider.Value.SelectableCommunicationDevices;

        // A subcommand is offered for a medium only if a matching programmer device is available.
        // With a remote programmer manager, only NFMI is offered. Mediums not listed in the switch
        // are always offered.
        // The NFMI medium is read as 200's TelririaProgrammer (the remote Telriria programmer manager offers only it); 200's media are
        // iterated for these subcommands, so no Nfmi name is added there
        this.Mediums = new EnumHierarchicalUICommand<UpgradeCommunicationMedium>(
                () => { },
                () => true,
                null,
                medium => new UICommand(
                    () => { StartFromDetection(medium); },
                    () => IsIdle),
                medium =>
                {
                    if (this.telririaProgrammerManager.IsRemote())
                    {
                        return medium == UpgradeCommunicationMedium.TelririaProgrammer;
                    }

                    return medium switch
                    {
                        UpgradeCommunicationMedium.TelririaProgrammer => availableMediums.Any(x => x.Medium == CommunicationMedium.NfmiProgrammer),
                        // 200's upgrade media hold no Wi-Fi or Bluetooth programmer (the subcommands are its values), so these arms never match:
                        // UpgradeCommunicationMedium.Wifi => availableMediums.Any(x => x.Medium == CommunicationMedium.WifiProgrammer),
                        // UpgradeCommunicationMedium.Bluetooth => availableMediums.Any(x => x.Medium == CommunicationMedium.BluetoothProgrammer),
                        _ => true
                    };
                },
                null,
                null,
                _ => null)
        {
            LabelKey = MediumsCommandLabelKey
        };

        // Running the parent command runs whichever medium subcommand is selected, that is, a
        // detection on that medium. Reconnect relies on the same subcommand.
        this.Mediums.RegisterAction(() =>
        {
            this.Mediums.SelectedSubcommand.Execute(null);
        });

        // With a remote programmer manager, the TelririaProgrammer medium is preselected only when
        // an NFMI programmer is present. Otherwise the last used communication device is converted
        // to an upgrade medium. If no medium results, the selection is left as the command set it.
        UpgradeCommunicationMedium? lastSelectedMedium = null;
        if (this.telririaProgrammerManager.IsRemote())
        {
            if (availableMediums.Any(x => x.Medium == CommunicationMedium.NfmiProgrammer))
            {
                lastSelectedMedium = UpgradeCommunicationMedium.TelririaProgrammer;
            }
        }
        else
        {
            lastSelectedMedium = this.communicationDevicesProvider.Value.LastCommunicationDevice.ToUpgradeCommunicationMedium();
        }

        if (lastSelectedMedium != null)
        {
            Mediums.SelectedValue = lastSelectedMedium.Value;
        }
    }

    private void DisplayFirmwareInformation()
    {
        this.viewController.Value.ActivateView("ReleaseNotesView", null, DetectedInstruments);
    }

    private void StartFromDetection(UpgradeCommunicationMedium medium)
    {
        // Order matters here: the hook runs first, StorePreviouslyDetectedInstruments sees the old
        // collection before it is replaced, and the UI is notified before the upgrade support
        // starts reporting.
        BeforeStartFromDetection();
        UpdateConnectionState(ConnectionState.InProgress);
        hiDetectedOnWrongSide = false;
        IsDetecting = true;
        StorePreviouslyDetectedInstruments();
        DetectedInstruments = new ObservableSideable<HiFirmwareInformationData>();
        NotifyUi();

        // From here on, ShouldContinueFlow refuses to continue automatically when the dialog
        // closes.
        this.detectInUpgradePerformed = true;
        InstrumentFirmwareUpgradeSupport.Value.StartByDetecting(medium);
    }

    /// <summary>
    /// Hook run just before DetectedInstruments is replaced with an empty collection. An override
    /// can keep the previous entries here.
    /// </summary>
    protected virtual void StorePreviouslyDetectedInstruments()
    {
    }

    /// <summary>
    /// Hook that can remove instruments from an update run. The default keeps all of them.
    /// </summary>
    protected virtual IEnumerable<HiFirmwareInformationData> FilterFailedInstruments(IEnumerable<HiFirmwareInformationData> instrumentsToUpdate)
    {
        return instrumentsToUpdate;
    }

    private void Update()
    {
        BeforeUpdate();

        var instrumentsToUpdate = InstrumentsToUpdate().ToList();
        instrumentsToUpdate = FilterFailedInstruments(instrumentsToUpdate).ToList();

        // Binaural is decided from all instruments with an available upgrade, before the filter
        // was applied. Example: two upgradable instruments where one is filtered out still start
        // progress in binaural mode.
        bool binaural = IsBinauralUpgrade();
        foreach (HiFirmwareInformationData hi in instrumentsToUpdate)
        {
            hi.StartProgress(binaural);
            UpdateConnectionState(ConnectionState.InProgress, hi.Side);
        }

        // Only the sides that are left after filtering are sent to the upgrade support.
        InstrumentFirmwareUpgradeSupport.Value.Upgrade(instrumentsToUpdate.Select(x => x.Side).ToArray());

        NotifyUi();
    }

    protected virtual void BeforeUpdate()
    {
    }

    protected virtual void BeforeReconnect()
    {
    }

    protected virtual void BeforeStartFromDetection()
    {
    }

    protected virtual ObservableSideable<HiFirmwareInformationData> GetInstrumentsSource()
    {
        // Builds a new collection from the current left and right entries, so each read returns a
        // new object.
        return new ObservableSideable<HiFirmwareInformationData>(this.DetectedInstruments.Left, this.DetectedInstruments.Right);
    }

    /// <summary>
    /// Derived classes can override this to change the label of the medium command.
    /// </summary>
    protected virtual string MediumsCommandLabelKey => "String.FirmwareUpgrade.Detect";

    private void Reconnect()
    {
        BeforeReconnect();
        // Repeats detection on the currently selected medium through its subcommand. The flow is
        // then the same as picking that medium again.
        Mediums.SelectedSubcommand.Execute(null);
    }

    private void UpdateConnectionState(ConnectionState state, StrictSide side)
    {
        // Writes into the per-side State map of Header. The null-forgiving operator relies on the
        // constructor having created Header.
        Header!.State[side] = state;
    }

    private void UpdateConnectionState(ConnectionState state)
    {
        UpdateConnectionState(state, StrictSide.Left);
        UpdateConnectionState(state, StrictSide.Right);
    }

    private string TimeLeftFormatted()
    {
        // Uses only the first instrument's estimate: its binaural time when two instruments are
        // upgradable, otherwise its monaural time. With nothing upgradable the time is 0.
        var timeSpan = IsBinauralUpgrade()
            ? TimeSpan.FromSeconds(InstrumentsToUpdate().FirstOrDefault()?.EstimatedTimeBinaural ?? 0)
            : TimeSpan.FromSeconds(InstrumentsToUpdate().FirstOrDefault()?.EstimatedTimeMonaural ?? 0);

        // Example: 150 seconds gives TotalMinutes 2.5, cast to 2, and Seconds 30, so the format
        // gets (2, 30). Example: 3700 seconds gives (61, 40), since minutes are not wrapped into
        // hours.
        return string.Format(totalTimeLeftFormat!, (int)timeSpan.TotalMinutes, timeSpan.Seconds);
    }

    private bool IsBinauralUpgrade()
    {
        // True only when both sides have an upgrade available.
        return InstrumentsToUpdate().Count() == 2;
    }

    private IEnumerable<HiFirmwareInformationData> InstrumentsToUpdate() =>
        DetectedInstruments!.Where(x => x.UpgradeAvailable);

    private ConnectionState ToConnectionState(InstrumentDetectionStatusChangedEvent obj, StrictSide side)
    {
        // A side missing from the event, or an event without detection data, counts as
        // Disconnected.
        if (obj.DetectedHIs == null || !obj.DetectedHIs.HasSide(side))
        {
            return ConnectionState.Disconnected;
        }

        switch (obj.DetectedHIs.Value(side).DetectionResultCode)
        {
            // Success, RefreshFailed and OtherSideConnected count as Connected. Every other result
            // code falls through to Disconnected.
            case DetectionResultCode.Success:
            case DetectionResultCode.RefreshFailed:
            case DetectionResultCode.OtherSideConnected:
                return ConnectionState.Connected;
        }

        return ConnectionState.Disconnected;
    }

    private void SetMessages(DetectionStatus detectionStatus)
    {
        switch (detectionStatus)
        {
            case DetectionStatus.InProgress:
                HeaderMessage = statusMessagesBuilder.Value.CreateStatusMessage(StatusType.CommunicatingWithServer);
                break;
            // A successful detection clears the header, general and inline banner messages.
            // UpdateGeneralMessage below can still set a new general message.
            case DetectionStatus.Success:
                HeaderMessage = null;
                GeneralMessage = null;
                InlineBanner = null;
                break;
            // An aborted detection (NotDetected) and an unrecoverable one (Default) failed as well.
            case DetectionStatus.Failure:
            case DetectionStatus.NotDetected:
            case DetectionStatus.Default:
                // The lost-connection message depends on whether the TelririaProgrammer medium is
                // selected.
                GeneralMessage = statusMessagesBuilder.Value.CreateStatusMessage(Mediums!.SelectedValue == UpgradeCommunicationMedium.TelririaProgrammer
                    ? StatusType.ConnectionLostHiU
                    : StatusType.ConnectionLostHi);
                break;
            case DetectionStatus.NoDeviceAvailable:
                GeneralMessage = statusMessagesBuilder.Value.CreateStatusMessage(StatusType.ProgrammingDeviceUnavailable);
                break;
            default:
                // Any status value not listed above throws, so a new DetectionStatus value needs
                // its own case.
                throw new ArgumentOutOfRangeException(nameof(detectionStatus), detectionStatus, null);
        }

        // Runs for every status, including InProgress. It can therefore change
        // IsSelectedMediumSupported and CanRestoreSettings, and set PreUpdate, while detection is
        // still running.
        UpdateGeneralMessage();
    }

    protected virtual void NotifyUi()
    {
        this.Log().Debug("HiFirmwareUpgradeViewModelBase - UI notified.");
        // Most of these properties are computed from DetectedInstruments and have no backing
        // value. They must be raised here, or bindings would keep stale values.
        RaisePropertyChanged(nameof(IsUpgrading), nameof(NotifyUi));
        RaisePropertyChanged(nameof(AllFinished), nameof(NotifyUi));
        RaisePropertyChanged(nameof(AnyDetected), nameof(NotifyUi));
        RaisePropertyChanged(nameof(AnyFailed), nameof(NotifyUi));
        RaisePropertyChanged(nameof(InstrumentsSource), nameof(NotifyUi));
        RaisePropertyChanged(nameof(IsBusy), nameof(NotifyUi));
        RaisePropertyChanged(nameof(IsNoInstrumentDetected), nameof(NotifyUi));
        RaisePropertyChanged(nameof(IsIdle), nameof(NotifyUi));
        RaisePropertyChanged(nameof(ReleaseNotes), nameof(NotifyUi));
        RaisePropertyChanged(nameof(HasUpdateableItem), nameof(NotifyUi));
        RaisePropertyChanged(nameof(IsUpdateStep), nameof(NotifyUi));
        // Makes the selected medium subcommand re-evaluate its IsIdle can-execute rule.
        this.Mediums?.SelectedSubcommand?.Refresh();
    }

    private bool IsAllFinished()
    {
        // Instruments that never had an upgrade are ignored. Example: left succeeded and right not
        // upgraded gives true; no upgrades at all gives false.
        HiFirmwareInformationData[] upgradeOccurred = DetectedInstruments!.Where(x => x.UpgradeOccurred).ToArray();

        if (upgradeOccurred.Any())
        {
            return upgradeOccurred.All(x => x.UpdateStatus == HIUpgradeStatus.UpdateFailed || x.UpdateStatus == HIUpgradeStatus.UpdateSucceeded);
        }

        return false;
    }

    private void UpdateGeneralMessage()
    {
        // Recomputes the medium support and settings flags first. The message is then chosen in
        // priority order: unsupported medium, instrument on wrong side, settings that can't be
        // restored. If none applies, GeneralMessage keeps the value set by SetMessages.
        UpdateIsSelectedMediumSupported();
        UpdateCanRestoreSettings();

        if (!IsSelectedMediumSupported)
        {
            GeneralMessage = statusMessagesBuilder.Value.CreateStatusMessage(StatusType.ProgrammingDeviceUnsupported);
        }
        else if (hiDetectedOnWrongSide)
        {
            GeneralMessage = statusMessagesBuilder.Value.CreateStatusMessage(StatusType.InstrumentDetectedOnWrongSide);
        }
        else if (!CanRestoreSettings)
        {
            UpdateGeneralMessageWithCannotRestoreHiSettings();
        }
    }

    private void UpdateIsSelectedMediumSupported()
    {
        // Unsupported only when some detected instrument lacks wireless upgrade and the selected
        // medium is wireless. Example: one instrument without wireless support on NoahLinkWireless
        // gives false. With no instruments the result is true.
        IsSelectedMediumSupported = !DetectedInstruments!.Any(x => !x.SupportsWirelessUpgrade) || !IsSelectedMediumWireless();
    }

    private bool IsSelectedMediumWireless()
    {
        // NoahLinkWireless and TelririaProgrammer count as wireless. A null selection counts as
        // not wireless.
        return Mediums?.SelectedValue == UpgradeCommunicationMedium.NoahLinkWireless || Mediums?.SelectedValue == UpgradeCommunicationMedium.TelririaProgrammer; // "|| == Wifi" dropped: 200's upgrade media hold no Wi-Fi programmer
    }

    protected virtual void UpdateCanRestoreSettings()
    {
        var serialNumbersFromSession = this.SelectionSupport.Value.Instruments.Select(x => x.SerialNumber);
        // Settings can be restored when every detected serial belongs to the session, when nothing
        // is detected, or when nothing remains to update. Example: one detected serial outside the
        // session with an upgrade pending gives false.
        CanRestoreSettings = DetectedInstruments!.All(x => serialNumbersFromSession.Contains(x.Serial))
                             || IsNoInstrumentDetected
                             || !HasUpdateableItem;

        if (!CanRestoreSettings)
        {
            // Moves to PreUpdate, which hides Update and offers ContinueUpdate. A later true
            // result does not move the step back; that happens only through ContinueUpdate.
            this.currentStep = HiFirmwareUpgradeViewModelBase.InternalStep.PreUpdate;
        }
    }

    private HierarchicalUIData GetReleaseNotes()
    {
        // Built anew on each read. Items are added only when notes are available.
        var releaseNotesInfo = new HierarchicalUIData
        {
            IsAvailable = AreReleaseNotesAvailable(),
            LabelKey = "String.FirmwareUpgrade.ReleaseNotes.Title",
            DescriptionKey = "String.FirmwareUpgrade.ReleaseNotes.Description"
        };

        if (!releaseNotesInfo.IsAvailable)
        {
            return releaseNotesInfo;
        }

        AddReleaseNotesItems(releaseNotesInfo.Items);
        return releaseNotesInfo;
    }

    private void AddReleaseNotesItems(UICollection<UIDataItem> releaseNotes)
    {
        UIDataItem[] notesItems = ReleaseNotesItems().ToArray();

        if (!notesItems.Any())
        {
            return;
        }

        // When both sides hold the same release info, only the first item is shown, relabeled with
        // the header for both instruments.
        if (AreReleaseNotesEqual())
        {
            notesItems[0].LabelKey = "String.FirmwareUpgrade.InstrumentHeader.Both";
            releaseNotes.Add(notesItems[0]);
            return;
        }

        releaseNotes.AddRange(notesItems);
    }

    /// <summary>
    /// Includes instruments that still have an upgrade available and those already upgraded
    /// successfully.
    /// </summary>
    private IEnumerable<UIDataItem> ReleaseNotesItems() =>
        DetectedInstruments!
            .Where(x => x.UpgradeAvailable || x.UpdateStatus == HIUpgradeStatus.UpdateSucceeded)
            .Select(x => new UIDataItem { Label = x.InstrumentHeader, Description = x.ReleaseInfo });

    private bool AreReleaseNotesEqual()
    {
        // Equality needs both slots filled. A single instrument always keeps its own header.
        if (!DetectedInstruments!.HasBoth)
        {
            return false;
        }

        return DetectedInstruments.Left!.ReleaseInfo == DetectedInstruments.Right!.ReleaseInfo;
    }

    private bool AreReleaseNotesAvailable()
    {
        // && binds tighter than ||, so the last clause reads: an upgrade is available, or
        // everything finished without a failure. Either way the page must be in the Update step
        // and not upgrading.
        return
            IsUpdateStep
            && !IsUpgrading
            && (DetectedInstruments!.Any(x => x.UpgradeAvailable) || AllFinished && !AnyFailed);
    }

    protected bool IsForcedScenario => DetectedSerialNumbers != null;
    public ILogging? Logging { get; }

    protected virtual bool ShouldContinueFlow()
    {
        // Automatic continuation is refused in the forced scenario and after any detection started
        // on this page, and the reason is logged.
        if (IsForcedScenario || detectInUpgradePerformed)
        {
            this.Log().Debug($"This is not happy path scenario, auto connect will not be performed. Reason - IsForcedScenario - /{IsForcedScenario}/, detect performed - /{detectInUpgradePerformed}/");
            return false;
        }

        var serialNumbersFromSession = SelectionSupport.Value.Instruments.Select(x => x.SerialNumber).ToArray();
        // Example: two session serials with both detected and upgraded successfully gives true. If
        // only one side was detected, or one side wasn't upgraded, the result is false.
        return serialNumbersFromSession.Length == DetectedInstruments!.Count()
               && DetectedInstruments!.All(x => x.UpdateStatus == HIUpgradeStatus.UpdateSucceeded && serialNumbersFromSession.Contains(x.Serial));
    }

    private void LogEvent([CallerMemberName] string? callerMemberName = null)
    {
        // CallerMemberName supplies the calling handler's name, logged together with the runtime
        // type name of the derived view model.
        this.Log().Debug(callerMemberName + " called in " + GetType().Name);
    }

    private void UpdateIsFittingInTheChargerCapable()
    {
        // Each instrument is checked against the IsFittingInTheChargerSupported condition with its
        // generation and rechargeability. A missing battery entry counts as not rechargeable.
        IsAnyDetectedInstrumentFittingInTheChargerCapable = DetectedInstruments!.Any(instrument => EvaluateCondition("IsFittingInTheChargerSupported",
            Tuple.Create(instrument.InstrumentGeneration, instrument.BatteryData?.IsRechargeable ?? false)));

        // Same check per side. An empty side is false.
        IsInstrumentFittingInTheChargerCapable = new Sideable<bool>
        {
            Left = DetectedInstruments.Left != null && EvaluateCondition("IsFittingInTheChargerSupported",
                Tuple.Create(DetectedInstruments.Left.InstrumentGeneration, DetectedInstruments.Left.BatteryData?.IsRechargeable ?? false)),
            Right = DetectedInstruments.Right != null && EvaluateCondition("IsFittingInTheChargerSupported",
                Tuple.Create(DetectedInstruments.Right.InstrumentGeneration, DetectedInstruments.Right.BatteryData?.IsRechargeable ?? false))
        };
    }

    protected void LogIfDemoFlexFirmwareMismatchCorrected(Sideable<(string Version, string Origin)> firmwareVersionInfo)
    {
        Sideable<HiFirmwareInformationData> instruments = DetectedInstruments!.ToSideable;
        // Logs only when both sides are present, at least one is a demo flex instrument, and both
        // firmware versions report the same origin.
        if (!instruments.HasBoth() || !instruments.Any(instr => instr.IsDemoFlexInstrument) || firmwareVersionInfo.Left.Origin != firmwareVersionInfo.Right.Origin)
        {
            return;
        }

        HiFirmwareInformationData[] updatedInstruments = instruments.AsEnumerable().Where(instr => instr.UpgradeOccurred).ToArray();
        // Exactly one side must have had an upgrade, and that upgrade must have succeeded.
        // Example: left demo flex upgraded successfully and right not upgraded passes. Both
        // upgraded does not.
        if (updatedInstruments.Length != 1)
        {
            return;
        }

        if (updatedInstruments[0].UpdateStatus != HIUpgradeStatus.UpdateSucceeded)
        {
            return;
        }

        // Per-side demo flex flags and models are passed to the usage log together with the given
        // version info.
        Sideable<bool> instrumentIsDfi = instruments.Select(instr => instr.IsDemoFlexInstrument);
        Sideable<string> instrumentModel = instruments.Select(instr => instr.InstrumentModel);

        usageLogger.Value.LogDemoFlexFirmwareVersionMismatchFirmwareUpgraded(instrumentIsDfi, instrumentModel, firmwareVersionInfo);
    }
}
