using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using Prism;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
// using Galmeria.Phoenix.BusinessLogic.FineTuningAssistantManager; // no part holds it; nothing of it is named here
using Galmeria.Phoenix.CommonUI.Support.InstrumentStatus; // InstrumentStatusData
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Audiogram = Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.Audiogram;
using BlAudiogram = Galmeria.Phoenix.BusinessLogic.Audiogram;
using TonePlaybackState = Galmeria.Phoenix.CommonUI.Support.InSituAudiometry.TonePlaybackState;

namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry {
abstract public class CommonIsaViewModel : PhoenixViewModelBase, IActiveAware, ILoggable
{
    /// <summary>
    /// Name of the performance sensor that times each run of OnInSituAudiometryStateChanged.
    /// </summary>
    private const string OnIsaModeSwitchedSensorName = "UI:InSituAudiometry:OnIsaModeSwitched";

    /// <summary>
    /// Context passed to every BlockElements and ReleaseElements call here, so that a release
    /// matches the block made under the same context.
    /// </summary>
    protected const string NavigationManagerContext = "InSituAudiometry";
    /// <summary>
    /// These tokens are random per process and shared by all instances of all derived types; this
    /// class never reads them itself.
    /// </summary>
    protected static readonly Guid UseInQuietAreaToken = Guid.NewGuid();
    protected static readonly Guid SimulationModePediatricToken = Guid.NewGuid();
    protected static readonly Guid NormalAudiogramMissingToken = Guid.NewGuid();
    protected static readonly Guid NotSupportedByHiToken = Guid.NewGuid();
    protected static readonly Guid RemoveAutoFitToken = Guid.NewGuid();
    /// <summary>
    /// Curve types that OnResponseChanged looks for: a changed curve of either type on either side
    /// triggers UpdateBounds.
    /// </summary>
    private static readonly CurveType[] UsedCurveTypes = new[]
    {
        CurveType.AcinsituAdaptionFineTuning,
        CurveType.AcbinsituAdaptionFineTuning,
    };

    /// <summary>
    /// Starts with an empty handler, so the IsActive setter can raise the event without a null
    /// check.
    /// </summary>
    public event EventHandler IsActiveChanged = (_, _) => { };

    /// <summary>
    /// Used only for synchronous exits in TryExecuteExitInSituMode; asynchronous exits go straight
    /// to the in-situ audiometry manager.
    /// </summary>
    private readonly Lazy<IInSituExitGuard> inSituExitGuard;
    /// <summary>
    /// Per-side flags that HandleConnectionLostMessage sets when a side reports Disconnected and
    /// clears after showing the dialog. GetConnectionLostErrorMessage reads them to choose between
    /// the both-sides text and the one-side text.
    /// </summary>
    private readonly Sideable<bool> isConnectionLost = new Sideable<bool>();

    /// <summary>
    /// IsClosing blocks the mode-disabled toggle and the noise indicator. IsCleaned is set at the
    /// start of CleanupAfterClosing.
    /// </summary>
    protected bool IsClosing;
    protected bool IsCleaned;
    /// <summary>
    /// Cache for HasAutoFitResults: null means the auto-fit manager has not been asked yet, or
    /// InvalidateAutoFitResults has cleared the answer.
    /// </summary>
    protected bool? AutoFitResultsAvailable;
    /// <summary>
    /// True while the connection-lost dialog is being built and shown. A further call in that
    /// window does not open a second dialog; it only asks for the message to be refreshed.
    /// </summary>
    private bool connectionErrorMessageIsShown;

    /// <summary>
    /// Token attached to the connection-lost dialog, so that CloseConnectionLost closes only that
    /// dialog.
    /// </summary>
    private Guid ConnectionLostToken { get; } = Guid.NewGuid();
    /// <summary>
    /// Per-side mark meaning "this side has not yet reported the requested mode".
    /// IsaModeSwitchRestartToDefaults replaces it with a fresh instance.
    /// </summary>
    private ObservableSideable<bool> isIsaModeSideSwitchInProgress = new ();
    /// <summary>
    /// Last in-situ state reported for each side by OnInSituAudiometryStateChanged;
    /// IsaModeToggleUpdateSide compares it with the requested mode.
    /// </summary>
    private ObservableSideable<bool> isIsaModeSideActive = new ();
    /// <summary>
    /// Tone statistics grouped into sets: each inner list holds the play and stop entries of one
    /// set. AddNewToneStatisticsEntriesSet opens a new set, and
    /// LogInSituAudiometryToneStatisticsEvent sends every set as a jagged array and then empties
    /// the list.
    /// </summary>
    private readonly List<List<InSituAudiometryToneStatisticsEntry>> toneStatisticsEntries = [];
    /// <summary>
    /// The constructor only stores the lazy dependencies and reads none of their values. It creates
    /// the audiometry source and the side container, then sets noise-indicator defaults so that
    /// bindings have a range before calibration arrives.
    /// </summary>
    protected CommonIsaViewModel(Lazy<IInSituAudiometryManager> inSituAudiometryManager,
        Lazy<IInSituExitGuard> inSituExitGuard,
        Lazy<ISortingService> sortingService,
        Lazy<IConfirmationService> confirmationService,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<IBatteryManager> batteryManager,
        Lazy<IConnectManager> connectManager,
        Lazy<INavigationManager> navigationManager,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
        Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
        Lazy<IClinicalDataManager> clinicalDataManager,
        Lazy<IAutoFitManager> autoFitManager,
        Lazy<IUsageLoggingCommon> usageLogging,
        Lazy<INotificationService> notificationService,
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IResponseManager> responseManager,
        Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
        IInSituNoiseLevelIndicator inSituNoiseLevelIndicator,
        IViewModelSupport viewModelSupport,
        ILogging? logging = null) : base(viewModelSupport)
    {
        InSituAudiometryManager = inSituAudiometryManager;
        this.inSituExitGuard = inSituExitGuard;
        Logging = logging;
        SortingService = sortingService;
        ConfirmationService = confirmationService;
        FittingSupport = fittingSupport;
        BatteryManager = batteryManager;
        ConnectManager = connectManager;
        NavigationManager = navigationManager;
        RemoteAssistanceStatus = remoteAssistanceStatus;
        OfficeLoggingDataManager = officeLoggingDataManager;
        ClinicalDataManager = clinicalDataManager;
        AutoFitManager = autoFitManager;

        UsageLogging = usageLogging;
        NotificationService = notificationService;
        PreferenceManager = preferenceManager;
        SelectionSupport = selectionSupport;
        ResponseManager = responseManager;
        SmartSpeakerModuleEventHandler = smartSpeakerModuleEventHandler;

        NoiseLevelIndicator = inSituNoiseLevelIndicator;

        AudiometrySource = new AudiometrySource(false);
        // The setter is protected, so derived classes may replace this container. Handlers
        // attached to Sides.Left and Sides.Right in SubscribeToEvents stay bound to the instances
        // present at that moment.
        Sides = new Sideable<CommonIsaSideData>();

        // Until OnNoiseLevelIndicatorCalibrated runs, the indicator shows the range 0 to 1 with a
        // safe value of 1, a value of 0 and a Good severity.
        SetInitialValuesOfNoiseIndicator();
    }

    /// <summary>
    /// Both the block call in OnActivate and the release calls in OnDeactivate and
    /// CleanupAfterClosing read this property. It should yield the same names each time, so that a
    /// release undoes the earlier block.
    /// </summary>
    protected abstract IEnumerable<string> BlockedElements { get; }

    protected abstract void OnAutoFitResultsRemoved(AutoFitResultsRemovedEvent e);

    protected abstract void OnAudiometryChanged(object? sender, EventArgs eventArgs);

    protected abstract void OnChangeSideRequested(object? sender, EventArgs<StrictSide> e);

    /// <summary>
    /// Called from OnNewAudiogramHandledEvent before both side graphs are redrawn with UpdateAll.
    /// </summary>
    protected abstract void UpdateAudiometryAudiograms();

    /// <summary>
    /// Called when a response change touches one of the UsedCurveTypes.
    /// </summary>
    protected abstract void UpdateBounds();

    /// <summary>
    /// Called with ExitIsaMode or EnterIsaMode from the battery logic, and through
    /// UpdateSidesFromCurrent after connection info has been forced into InstrumentStatusData.
    /// </summary>
    protected abstract void UpdateSides(UpdateSidesAction action);

    /// <summary>
    /// Part of CanExecuteIsaModeDisabledToggle, which both the noise indicator and the toggle
    /// command rely on.
    /// </summary>
    protected abstract bool AreAllSelectedInstrumentsConnectedAndConnectionIsValid();

    public Sideable<CommonIsaSideData> Sides { get; protected set; }

    /// <summary>
    /// Connection and charging state per side. It decides which sides receive enter and exit calls,
    /// which count toward a pending mode switch, and which appear in the connection-lost message.
    /// </summary>
    protected InstrumentStatusData InstrumentStatusData { get; } = new();

    /// <summary>
    /// Playing after PlayToneInternal and Stopped after StopToneInternal. UpdatePlayingState reads
    /// it so that it does not start a tone that is already playing, unless it is forced to, and
    /// does not stop one that is already stopped.
    /// </summary>
    protected TonePlaybackState TonePlaybackState { get; set; } = TonePlaybackState.Stopped;

    /// <summary>
    /// Inverts the meaning of StimulusPressed through the XOR in UpdatePlayingState: with reverse
    /// mode on, a released button plays the tone.
    /// </summary>
    protected bool IsReverseModeActive { get; set; }

    protected AudiometrySource AudiometrySource { get; }

    protected AudiogramSelection SelectedAudiogram { get; set; }

    /// <summary>
    /// Value of the use-in-situ setting as last stored. UseInSituAudiogramChanged compares it with
    /// the current SelectedAudiogram.
    /// </summary>
    protected bool StoredUseInSituAudiogram { get; set; }

    protected Lazy<IInSituAudiometryManager> InSituAudiometryManager { get; }

    protected Lazy<ISortingService> SortingService { get; }

    protected Lazy<IConfirmationService> ConfirmationService { get; }

    protected Lazy<IFittingSupport> FittingSupport { get; }

    protected Lazy<IBatteryManager> BatteryManager { get; }

    protected Lazy<IConnectManager> ConnectManager { get; }

    protected Lazy<INavigationManager> NavigationManager { get; }

    protected Lazy<IRemoteAssistanceStatus> RemoteAssistanceStatus { get; }

    protected Lazy<IOfficeLoggingDataManager> OfficeLoggingDataManager { get; }

    protected Lazy<IClinicalDataManager> ClinicalDataManager { get; }

    private Lazy<IAutoFitManager> AutoFitManager { get; }

    protected Lazy<IUsageLoggingCommon> UsageLogging { get; }

    protected Lazy<INotificationService> NotificationService { get; }

    protected Lazy<IPreferenceManager> PreferenceManager { get; }

    protected Lazy<IResponseManager> ResponseManager { get; }

    protected Lazy<ISelectionSupport> SelectionSupport { get; }

    protected Lazy<ISmartSpeakerModuleEventHandler> SmartSpeakerModuleEventHandler { get; }

    protected IInSituNoiseLevelIndicator NoiseLevelIndicator { get; }

    public ILogging? Logging { get; }

    protected bool UseInSituAudiogram => SelectedAudiogram == AudiogramSelection.InSitu;
    protected bool UseInSituAudiogramChanged => StoredUseInSituAudiogram != UseInSituAudiogram;

    /// <summary>
    /// Dirty when the audiometry source reports an edited audiogram, or when the in-situ/other
    /// audiogram choice differs from the stored flag.
    /// </summary>
    protected bool IsDirty => AudiometrySource.IsAudiometryChanged || UseInSituAudiogramChanged;
    public bool CanPlayTones
    {
        get
        {
            // Tones are allowed only after the first in-situ state report since activation, with
            // at least one selected side really in in-situ mode, the Active mode reached with no
            // switch pending, talk-over off and remote assistance not blocking.
            var canPlayTones = isInSituStateInitialized && IsAnySelectedInInSituMode && IsInteractionWithIsaOperationsAllowed() && !IsRemoteAssistanceBlockingExecution();

            // Every read of this getter also logs when the result differs from the previous read,
            // so the log shows the transitions as bindings observe them.
            TraceIfChanged(canPlayTones);

            return canPlayTones;
        }
    }

    [LanguageChangeAware]
    public string TalkOverToolTip
    {
        get
        {
            // With no selected side in in-situ mode the tooltip uses the disabled text whatever
            // talk-over is set to; otherwise it shows the On or Off text.
            if (!IsAnySelectedInInSituMode)
            {
                return GetLocalizedString("String.InSituAudiometry.TalkOverToolTip.Disabled");
            }

            return GetLocalizedString(TalkOverEnabled
                ? "String.InSituAudiometry.TalkOverToolTip.On"
                : "String.InSituAudiometry.TalkOverToolTip.Off");
        }
    }

    /// <summary>
    /// Reset in OnActivate and set by the first InSituAudiometryStateChangedEvent. Until then
    /// CanPlayTones and the mode-disabled toggle stay off.
    /// </summary>
    private bool isInSituStateInitialized;
    /// <summary>
    /// Last CanPlayTones value seen by TraceIfChanged. OnActivate resets it to false, so the first
    /// true result after activation is logged.
    /// </summary>
    private bool lastCanPlayTones;
    /// <summary>
    /// The mode-disabled toggle needs the state to be initialized, the view not closing, talk-over
    /// off, a mode other than Disabled and no pending switch. For example, ActiveDisabled with
    /// nothing pending allows it, while Disabled never does.
    /// </summary>
    private bool IsInteractionWithIsaModeDisabledToggleAllowed() => isInSituStateInitialized && !IsClosing &&
                                     !TalkOverEnabled &&
                                     IsaModeCurrent != CommonViewIsaMode.Disabled &&
                                     !IsaModeSwitchingInProgress;
    /// <summary>
    /// Tone and measurement operations are allowed only in the Active mode, with no switch pending
    /// and talk-over off.
    /// </summary>
    protected bool IsInteractionWithIsaOperationsAllowed() => !TalkOverEnabled &&
                                   CommonViewIsaMode.Active == IsaModeCurrent &&
                                   !IsaModeSwitchingInProgress;
    /// <summary>
    /// Cancelling is allowed in Active or Disabled but not in ActiveDisabled, and never while
    /// talk-over is on or a switch is pending.
    /// </summary>
    protected bool IsInteractionWithIsaCancellingAllowed() =>
        !TalkOverEnabled && CommonViewIsaMode.ActiveDisabled != IsaModeCurrent && !IsaModeSwitchingInProgress;
    /// <summary>
    /// IsInSituModeActivated raises a change for this property on every set, because the first
    /// operand depends on the per-side in-situ state.
    /// </summary>
    public bool IsInteractionWithIsaSettingsAllowed => IsAnySelectedInInSituMode &&
                                                       CommonViewIsaMode.Active == IsaModeCurrent &&
                                                       !IsaModeSwitchingInProgress;
    protected bool IsIsaStateAllowingForInteraction() => CommonViewIsaMode.Active == IsaModeCurrent && !IsaModeSwitchingInProgress;

    private void TraceIfChanged(bool canPlayTones)
    {
        // Logs only on transitions, because the CanPlayTones getter calls this on every read.
        if (lastCanPlayTones == canPlayTones)
        {
            return;
        }

        lastCanPlayTones = canPlayTones;

        this.Log().LogMessage("CommonIsaViewModel", ApplicationService.LoggingService.Level.Info, $"CanPlayTones changed to: {canPlayTones}");
    }

    /// <summary>
    /// Activation assumes the Active mode for both current and requested, so no switch is pending.
    /// The battery check that follows may immediately start an exit if any side is charging.
    /// </summary>
    public virtual void OnActivate()
    {
        IsaModeCurrent = CommonViewIsaMode.Active;
        IsaModeRequested = CommonViewIsaMode.Active;
        isInSituStateInitialized = false;
        lastCanPlayTones = false;

        // Blocked until OnDeactivate or CleanupAfterClosing releases the same elements under the
        // same context.
        NavigationManager.Value.BlockElements(BlockedElements, NavigationManagerContext);

        UpdateIsaModeBasedOnBatteryChargingState();
    }

    public virtual void OnDeactivate()
    {
        NavigationManager.Value.ReleaseElements(BlockedElements, NavigationManagerContext);

        // The detect-connect button is released here as well, because BlockDetectConnect may have
        // blocked it while the view was active.
        UnblockDetectConnect();
    }

    public bool IsActive
    {
        get => GetBackingValue<bool>();
        set
        {
            // The early return keeps activation and deactivation from running twice for the same
            // value. The backing value is stored before OnActivate or OnDeactivate runs, so code
            // inside them already sees the new IsActive.
            if (IsActive == value)
            {
                return;
            }
            SetBackingValue(value);
            if (value)
            {
                OnActivate();
            }
            else
            {
                OnDeactivate();
            }
            IsActiveChanged(this, EventArgs.Empty);
        }
    }

    public UICommand? PlayingStimulusLeftCommand { get; protected set; }
    public UICommand? PlayingStimulusRightCommand { get; protected set; }
    /// <summary>
    /// Holds the right command first, then the left one. RefreshCommands skips whichever is still
    /// null.
    /// </summary>
    private IEnumerable<UICommand?> PlayingStimulusCommands => [PlayingStimulusRightCommand, PlayingStimulusLeftCommand];
    public ICommand? KeyDownCommand { get; protected set; }
    public UICommand? StoreValueCommand { get; protected set; }
    public UICommand? PlayStimulusButtonDownCommand { get; protected set; }
    public UICommand? PlayStimulusButtonUpCommand { get; protected set; }
    public UICommand? PlayStimulusMouseEnterCommand { get; protected set; }
    public UICommand? PlayStimulusMouseLeaveCommand { get; protected set; }
    public UICommand? TalkOverCommand { get; protected set; }
    public UICommand? SwitchSideCommand { get; protected set; }
    public ICommand? MouseLeftButtonDownCommand { get; protected set; }
    public ICommand? MouseWheelCommand { get; protected set; }
    public ICommand? KeyUpCommand { get; protected set; }
    public UICommand? ClearLeftCurveCommand { get; protected set; }
    public UICommand? ClearRightCurveCommand { get; protected set; }
    public UICommand? IsaModeDisabledToggleCommand { get; protected set; }

    /// <summary>
    /// The &amp;&amp; binds tighter than the ||, so a side counts only when it is selected and not
    /// in simulation mode. For example, left selected but in simulation with right not selected
    /// gives false.
    /// </summary>
    public bool IsAnySelectedInInSituMode => Sides.Left.IsInstrumentSelected && !Sides.Left.IsInSimulationMode ||
                                             Sides.Right.IsInstrumentSelected && !Sides.Right.IsInSimulationMode;

    public bool IsInSituModeActivated
    {
        get => GetBackingValue<bool>();
        set
        {
            // The settings-allowance notification is raised on every set. The derived-class hook
            // runs only when the value really changes.
            var changed = IsInSituModeActivated != value;
            SetBackingValue(value);
            RaisePropertyChanged(nameof(IsInteractionWithIsaSettingsAllowed));
            if (changed)
            {
                OnIsInSituModeActivatedChanged();
            }
        }
    }
    public bool OverlaysClosed
    {
        get => GetBackingValue<bool>();
        set
        {
            // Setting true stores true and then false, so the getter reads false after any set;
            // setting false does nothing.
            if (value)
            {
                SetBackingValue(true);
                SetBackingValue(false);
            }
        }
    }
    public bool IsValueStoredManually { get => GetBackingValue<bool>(); protected set => SetBackingValue(value); }
    public bool TalkOverPressed { get => GetBackingValue<bool>(); set => SetBackingValue(value); }
    public bool StimulusPressed { get => GetBackingValue<bool>(); set => SetBackingValue(value); }
    public bool TalkOverEnabled
    {
        get => GetBackingValue<bool>();
        set
        {
            // There is no equality guard: every set pushes the flag to both sides and refreshes
            // commands and tone types. ToneTypes is assigned in Initialize, and RefreshToneTypes
            // reads its Items, so this setter needs Initialize to have run first.
            SetBackingValue(value);

            Sides.Left.IsInTalkOverMode = value;
            Sides.Right.IsInTalkOverMode = value;
            RefreshStateDependentCommands();
            RefreshToneTypes();
        }
    }
    /// <summary>
    /// Side whose stimulus is played, stored and logged. UpdateCurrentSide sets it together with
    /// the per-side current flags.
    /// </summary>
    public StrictSide CurrentSide { get => GetBackingValue<StrictSide>(); set => SetBackingValue(value); }
    /// <summary>
    /// Copy of the current side's latest changed stimulus, set in OnStimulusChanged only when
    /// frequency or level really moved.
    /// </summary>
    public AudiogramPoint CurrentSideStimulus { get => GetBackingValue<AudiogramPoint>(); private set => SetBackingValue(value); }
    public EnumHierarchicalUIData<ToneType> ToneTypes { get; private set; }

    /// <summary>
    /// Tone type passed to PlayTone and to the statistics. Only OnToneTypeChanged updates it, when
    /// a tone-type command runs.
    /// </summary>
    private ToneType currentToneType;

    private void OnToneTypeChanged(ToneType toneType)
    {
        currentToneType = toneType;
        // Forced restart, so a tone that is playing switches to the new type at once; if the tone
        // should not play, nothing starts.
        UpdatePlayingState(true);
    }

    /// <summary>
    /// Hook run after talk-over, in-situ state and remote-assistance changes, so derived classes
    /// can refresh their commands.
    /// </summary>
    protected virtual void RefreshStateDependentCommands()
    {
        // to be called when overall state of command results is changed
    }

    protected virtual void RefreshToneTypes()
    {
        // Refreshes every tone-type item, so that the availability built in InitializeToneTypes,
        // which depends on TalkOverEnabled and IsAnySelectedInInSituMode, is read again.
        foreach (var tt in ToneTypes.Items)
        {
            tt.Refresh();
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        // Tone types come first because later setters such as TalkOverEnabled read ToneTypes. The
        // mode is then reset to Disabled until OnActivate sets Active, the noise indicator is
        // asked to calibrate, and charging info is loaded into InstrumentStatusData.
        InitializeToneTypes();
        IsaModeSwitchRestartToDefaults();
        InitializeNoiseLevelIndicator();
        UpdateStateBasedOnBatteryChargingState();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // Subscribes to bus events first, then to audiometry-source, noise-indicator and side
        // events, and finally to smart speaker module changes.
        SubscribeToEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChangedEvent);
        SubscribeToEvent<ResponseChangedEvent>(OnResponseChanged);
        SubscribeToEvent<InSituAudiometryStateChangedEvent>(OnInSituAudiometryStateChanged);
        SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        SubscribeToEvent<AutoFitResultsRemovedEvent>(OnAutoFitResultsRemoved);
        SubscribeToEvent<NewAudiogramHandledEvent>(OnNewAudiogramHandledEvent);
        SubscribeToEvent<ShellActivationEvent>(OnShellActivationEvent);
        SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);

        AudiometrySource.AudiogramChanged += OnAudiometryChanged;
        AudiometrySource.StimulusChanged += OnStimulusChanged;
        NoiseLevelIndicator.NoiseLevelChanged += NoiseLevelChanged;
        NoiseLevelIndicator.Calibrated += OnNoiseLevelIndicatorCalibrated;

        Sides.Left.ChangeSideRequested += OnChangeSideRequested;
        Sides.Right.ChangeSideRequested += OnChangeSideRequested;

        SmartSpeakerModuleEventHandler.Value.Subscribe(OnSmartSpeakerModuleChangedEvent);
    }

    protected override void UnsubscribeFromEvents()
    {
        // Detaches the bus, audiometry-source, noise-indicator and smart speaker handlers attached
        // in SubscribeToEvents.
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<ResponseChangedEvent>(OnResponseChanged);
        UnsubscribeFromEvent<InSituAudiometryStateChangedEvent>(OnInSituAudiometryStateChanged);
        UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        UnsubscribeFromEvent<AutoFitResultsRemovedEvent>(OnAutoFitResultsRemoved);
        UnsubscribeFromEvent<NewAudiogramHandledEvent>(OnNewAudiogramHandledEvent);
        UnsubscribeFromEvent<ShellActivationEvent>(OnShellActivationEvent);
        UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);

        AudiometrySource.StimulusChanged -= OnStimulusChanged;
        AudiometrySource.AudiogramChanged -= OnAudiometryChanged;
        NoiseLevelIndicator.NoiseLevelChanged -= NoiseLevelChanged;
        NoiseLevelIndicator.Calibrated -= OnNoiseLevelIndicatorCalibrated;

        SmartSpeakerModuleEventHandler.Value.Unsubscribe(OnSmartSpeakerModuleChangedEvent);
    }

    protected override void RegisterConditions()
    {
        base.RegisterConditions();
        // Lets condition checks elsewhere ask under the name IsInSituActive whether this view is
        // active.
        RegisterCondition("IsInSituActive", _ => IsActive);
    }

    private void InitializeToneTypes()
    {
        // Each tone type gets a command that calls OnToneTypeChanged with that type. The command
        // can run only with talk-over off and at least one selected side in in-situ mode.
        ToneTypes = new EnumHierarchicalUIData<ToneType>(SortingService,
            tt => new UICommand(() => OnToneTypeChanged(tt), () => !TalkOverEnabled && IsAnySelectedInInSituMode),
            tt => tt != ToneType.Warble, // the frequency-modulated tone (ToneType is iterated: read under its name)
            null,
            null,
            _ => null)
        {
            SelectedValue = ToneType.Pulsed // the pulsed tone, under its name
        };
        // The selected item is found by comparing item Ids with the selected value's name. Single
        // throws if no item, or more than one item, carries that Id.
        ToneTypes.SelectedItem = ToneTypes.Items.Single(item => item.Id == ToneTypes.SelectedValue.ToString());
    }

    /// <summary>
    /// The mode the view shows. It changes only through OnActivate, IsaModeSwitchRestartToDefaults,
    /// or IsaModeSwitchFinish once a requested switch has completed.
    /// </summary>
    public CommonViewIsaMode IsaModeCurrent
    {
        get => GetBackingValue<CommonViewIsaMode>();
        private set => SetBackingValue(value);
    }

    /// <summary>
    /// Target mode of a pending switch; while it differs from IsaModeCurrent and a connected side
    /// is still marked, the switch stays in progress.
    /// </summary>
    private CommonViewIsaMode IsaModeRequested
    {
        get => GetBackingValue<CommonViewIsaMode>();
        set => SetBackingValue(value);
    }

    /// <summary>
    /// Recomputed in IsaModeSwitchUpdateState. While true it blocks all interaction checks above
    /// and the noise indicator.
    /// </summary>
    protected bool IsaModeSwitchingInProgress
    {
        get => GetBackingValue<bool>();
        private set => SetBackingValue(value);
    }

    /// <summary>
    /// Both modes go back to Disabled, and the per-side marks are replaced with fresh instances, so
    /// no side is pending or recorded as active.
    /// </summary>
    protected void IsaModeSwitchRestartToDefaults()
    {
        IsaModeCurrent = CommonViewIsaMode.Disabled;
        IsaModeRequested = CommonViewIsaMode.Disabled;
        isIsaModeSideSwitchInProgress = new ObservableSideable<bool>();
        isIsaModeSideActive = new ObservableSideable<bool>();
    }

    /// <summary>
    /// Example: current Active, ActiveDisabled requested, only the left side connected. Left is
    /// marked pending and right is not, the update counts one pending side, and the mode stays
    /// Active with the switch in progress until the left side reports. If the requested mode equals
    /// the current one, both marks are cleared and nothing changes.
    /// </summary>
    protected void IsaModeSwitchSetRequested(CommonViewIsaMode arg)
    {
        IsaModeRequested = arg;

        if (IsaModeRequested != IsaModeCurrent)
        {
            isIsaModeSideSwitchInProgress.Left = InstrumentStatusData.LeftIsConnected;
            isIsaModeSideSwitchInProgress.Right = InstrumentStatusData.RightIsConnected;
        }
        else
        {
            isIsaModeSideSwitchInProgress.Left = false;
            isIsaModeSideSwitchInProgress.Right = false;
        }

        IsaModeSwitchUpdateState();
    }

    private void IsaModeSwitchFinish()
    {
        // The current mode is promoted only when the two modes differ and no connected side is
        // still pending.
        if (IsaModeRequested == IsaModeCurrent || IsaModeSwitchingInProgress)
        {
            return;
        }

        IsaModeCurrent = IsaModeRequested;
    }

    private void IsaModeSwitchUpdateState()
    {
        // Only connected sides still marked as switching are counted; a disconnected side never
        // holds a switch open. If no connected side is pending, for example when both are
        // disconnected, the switch ends at once and the current mode jumps to the requested one.
        var connectedAndStillSwitching = 0;
        if (InstrumentStatusData.LeftIsConnected &&
           isIsaModeSideSwitchInProgress.Left)
        {
            connectedAndStillSwitching++;
        }

        if (InstrumentStatusData.RightIsConnected &&
             isIsaModeSideSwitchInProgress.Right)
        {
            connectedAndStillSwitching++;
        }

        IsaModeSwitchingInProgress = connectedAndStillSwitching != 0
                                                && IsaModeRequested != IsaModeCurrent;

        IsaModeSwitchFinish();
    }

    private void IsaModeToggleUpdateSide(StrictSide side, bool active)
    {
        // Example: Active requested and the side reports in-situ, so it is no longer pending.
        // Disabled requested and the side still reports in-situ, so it stays pending until it
        // reports non-in-situ. Any other requested mode throws.
        isIsaModeSideActive[side] = active;

        switch (IsaModeRequested)
        {
            case CommonViewIsaMode.Active:
                //actually enabled by user
                isIsaModeSideSwitchInProgress[side] = !isIsaModeSideActive[side];
                break;
            case CommonViewIsaMode.Disabled:
            case CommonViewIsaMode.ActiveDisabled:
                //actually disabled by user
                isIsaModeSideSwitchInProgress[side] = isIsaModeSideActive[side];
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(IsaModeToggleUpdateSide),
                    $"Please provide behaviour for {nameof(IsaModeToggleUpdateSide)}");
        }
    }

    /// <summary>
    /// Hook run only when IsInSituModeActivated really changes value.
    /// </summary>
    protected virtual void OnIsInSituModeActivatedChanged()
    {
    }

    protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
    {
        base.OnInstrumentSettingsRequerySuggested(e);
        // Charging state is read again on each settings requery, so a side put into the charger
        // exits the current mode.
        UpdateIsaModeBasedOnBatteryChargingState();
    }

    private void OnResponseChanged(ResponseChangedEvent e)
    {
        // Either side's curve list may be null; only a changed curve of a used type on a non-null
        // list triggers the bounds update.
        if ((e.ChangedCurves.Left != null && e.ChangedCurves.Left.Any(c => UsedCurveTypes.Contains(c.CurveType))) ||
            (e.ChangedCurves.Right != null && e.ChangedCurves.Right.Any(c => UsedCurveTypes.Contains(c.CurveType))))
        {
            UpdateBounds();
        }
    }

    private void OnInSituAudiometryStateChanged(InSituAudiometryStateChangedEvent e)
    {
        // The sensor is disposed when the method returns, so the timing covers the whole handler.
        using var _ = Sensor(OnIsaModeSwitchedSensorName);

        // The first report after activation is what lets CanPlayTones and the mode-disabled toggle
        // become true.
        isInSituStateInitialized = true;

        // Any status other than InSitu puts the side into simulation mode, which removes it from
        // IsAnySelectedInInSituMode.
        Sides.Value(e.Side).IsInSimulationMode = e.Status != InSituModeStatus.InSitu;

        IsaModeToggleUpdateSide(e.Side, e.Status == InSituModeStatus.InSitu);

        // Recording the side first and then updating the switch state can finish a pending mode
        // switch when this report was the last one outstanding.
        IsaModeSwitchUpdateState();

        RaisePropertyChanged(nameof(IsAnySelectedInInSituMode));
        RaisePropertyChanged(nameof(CanPlayTones));
        // Derived from the just-updated per-side simulation flags, so the activation hook sees the
        // new per-side state.
        IsInSituModeActivated = IsAnySelectedInInSituMode;
        RefreshStateDependentCommands();
        RefreshToneTypes();

        // A tone on the reporting side is stopped first. The forced update that follows restarts
        // it only if the stimulus is still pressed (or reverse mode applies) and some selected
        // side is in in-situ mode.
        if (e.Side == CurrentSide)
        {
            StopToneInternal();
        }

        UpdatePlayingState(true);

        OnInSituAudiometryStateChangedInternal();
    }

    protected virtual void OnInSituAudiometryStateChangedInternal()
    {
    }

    protected virtual void OnRemoteAssistanceBlockingExecutionChangedEvent(
        RemoteAssistanceBlockingExecutionChangedEvent e)
    {
        // The same blocking flag disables side commands and graphs and feeds CanPlayTones, so all
        // of them are refreshed together.
        var blockingExecution = IsRemoteAssistanceBlockingExecution();
        Sides.Left.CommandsDisabled = blockingExecution;
        Sides.Right.CommandsDisabled = blockingExecution;
        RefreshStateDependentCommands();
        RefreshCommands(PlayingStimulusCommands);
        RaisePropertyChanged(nameof(CanPlayTones));
        Sides.Left.Graph.IsEnabled = !blockingExecution;
        Sides.Right.Graph.IsEnabled = !blockingExecution;
        PlayStimulusButtonDownCommand?.Refresh();
        PlayStimulusButtonUpCommand?.Refresh();
        PlayStimulusMouseEnterCommand?.Refresh();
        PlayStimulusMouseLeaveCommand?.Refresh();
    }

    /// <summary>
    /// The flag makes locking and unlocking idempotent: each state change publishes exactly one
    /// event, and CleanupAfterClosing unlocks only if a lock is held.
    /// </summary>
    protected void LockNoahEvents()
    {
        if (noahEventsLocked)
        {
            return;
        }

        PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Lock });
        noahEventsLocked = true;
    }

    protected void UnlockNoahEvents()
    {
        if (!noahEventsLocked)
        {
            return;
        }

        PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Unlock });
        noahEventsLocked = false;
    }
    private bool noahEventsLocked;


    protected virtual void OnStimulusChanged(object? sender, PropertyChangedEventArgs eventArgs)
    {
        // The property name "Right" maps to the right side; any other name, including null, maps
        // to the left.
        var side = nameof(StrictSide.Right).Equals(eventArgs.PropertyName) ? StrictSide.Right : StrictSide.Left;

        // For the current side with a non-null stimulus, an unchanged point returns early without
        // touching playback. In every other case, including other senders, other sides or a null
        // stimulus, the method falls through to the forced playback update.
        if (sender is ObservableSideable<AudiogramPoint?> observableSideable
            && observableSideable[side] != null
            && side == CurrentSide)
        {
            var previous = Sides.Value(side).Graph.PreviousStimulus;

            // double.Epsilon is the smallest positive double, so any difference at all counts as a
            // change. For example, 1000 Hz at 40 dB followed by 1000 Hz at 45 dB records a new
            // stimulus and restarts the tone.
            if (previous == null || Math.Abs(observableSideable[side]!.Value - previous.Value) > double.Epsilon || Math.Abs(observableSideable[side]!.Frequency - previous.Frequency) > double.Epsilon)
            {
                var newStimulus = new AudiogramPoint
                {
                    Value = observableSideable[side]!.Value,
                    Frequency = observableSideable[side]!.Frequency
                };
                // A copy is stored rather than the source's point, so later edits to the source do
                // not alter the value this check compares against.
                Sides.Value(side).Graph.PreviousStimulus = newStimulus;
                CurrentSideStimulus = newStimulus;
            } else
            {
                return;
            }
        }
        UpdatePlayingState(true);
    }

    protected virtual void OnPreferenceChanged(PreferenceChangedEvent theEvent)
    {
        // A new start-level preference makes every side reinitialize its stimulus.
        if (theEvent.Path.Equals(CommonIsaPreferencePaths.HtlStartLevelPath))
        {
            Sides.AsEnumerable().ForEach(side => side.InitializeStimulus());
        }

        if (theEvent.Path.Equals(CommonIsaPreferencePaths.StoreValueModePath))
        {
            // In manual mode PlayToneInternal no longer runs the store command before each tone.
            IsValueStoredManually = PreferenceManager.Value.GetPreference<StoreValueMode>(CommonIsaPreferencePaths.StoreValueModePath) == StoreValueMode.Manually;
        }
    }

    protected virtual void OnNewAudiogramHandledEvent(NewAudiogramHandledEvent e)
    {
        // Audiograms and graphs are refreshed only when the event says the audiogram was affected.
        if (!e.AudiogramImpacted)
        {
            return;
        }

        UpdateAudiometryAudiograms();

        Sides.Left.Graph.UpdateAll();
        Sides.Right.Graph.UpdateAll();
    }

    private void OnShellActivationEvent(ShellActivationEvent e)
    {
        // Disabling the shell of this fitting session releases the stimulus, which stops a playing
        // tone unless reverse mode keeps it on.
        if (e.FittingSessionId == ActiveFittingSessionId && e.ActivationState == ActivationState.Disabled)
        {
            StopTone();
        }
    }

    private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
    {
        // Events for other fitting sessions are ignored.
        if (ActiveFittingSessionId.Equals(e.FittingSessionId))
        {
            UpdateIsaModeBasedOnBatteryChargingState();
        }
    }

    private void OnSmartSpeakerModuleChangedEvent(SmartSpeakerModuleChangedEvent e)
    {
        if (ActiveFittingSessionId.Equals(e.FittingSessionId))
        {
            // Both sides are flagged as disconnected, so both get an exit request with the
            // DetectAndConnect reason whatever their connection state. The exit is asynchronous
            // and its result is discarded.
            _ = TryExecuteExitInSituMode(new ObservableSideable<bool>(true, true), false);
        }
    }

    protected void UpdateAirBoneGap()
    {
        // When the manager has no value, a default sideable is used, so both sides get the default
        // flag.
        var hasAirBoneGap = InSituAudiometryManager.Value.HasAirBoneGap(FittingSupport.Value.SessionId).OrElse(new Sideable<bool>());

        Sides.Left.HasAirBoneGap = hasAirBoneGap.Left;
        Sides.Right.HasAirBoneGap = hasAirBoneGap.Right;
    }

    /// <summary>
    /// Tries to execute exit in situ mode.
    /// </summary>
    /// <param name="reasonDisconnected">Common for all fitted sides reason</param>
    protected bool TryExecuteExitInSituMode(ObservableSideable<bool>? reasonDisconnected = null, bool callSynchronously = false, ExitInSituModeReason? forceExitReason = null)
    {
        // A null argument becomes a default sideable, so only connected sides are exited, each
        // with the Close reason unless a forced reason is given.
        reasonDisconnected ??= new ObservableSideable<bool>();

        var result = true;
        // A side is exited when it is connected or flagged as the disconnect reason. Results are
        // combined with AND, so one refused side makes the whole call return false.
        if (InstrumentStatusData.LeftIsConnected || reasonDisconnected.Left)
        {
            result &= ExitInSituMode(StrictSide.Left);
        }

        if (InstrumentStatusData.RightIsConnected || reasonDisconnected.Right)
        {
            result &= ExitInSituMode(StrictSide.Right);
        }

        // In the asynchronous case the flag is left alone; later in-situ state reports update it
        // through OnInSituAudiometryStateChanged.
        if (callSynchronously)
        {
            // restore normal mode for synchronous close of ISA view
            IsInSituModeActivated = false;
        }
        return result;

        bool ExitInSituMode(StrictSide side)
        {
            var reason = forceExitReason ?? ExitInSituModeReason.Close;
            // A forced reason replaces Close, but Close, whether given or defaulted, is still
            // turned into DetectAndConnect on flagged sides. For example, with the left side
            // connected and the right side flagged, left exits with Close and right with
            // DetectAndConnect.
            if (reason == ExitInSituModeReason.Close && reasonDisconnected[side])
            {
                reason = ExitInSituModeReason.DetectAndConnect;
            }

            // Only the exit guard can refuse an exit; the asynchronous path always reports success
            // once the request has been sent.
            if (callSynchronously)
            {
                return inSituExitGuard.Value.TryExitInSituMode(FittingSupport.Value.SessionId, side, reason);
            }
            InSituAudiometryManager.Value.ExitInSituMode(FittingSupport.Value.SessionId, side, reason);

            return true;
        }
    }

    protected static void ExecuteIfAllowed(ICommand? command, object? arg = null)
    {
        // Runs the command only when it exists and its CanExecute accepts the argument, so callers
        // need no checks of their own.
        if (command != null && command.CanExecute(arg))
        {
            command.Execute(arg);
        }
    }

    protected static void RefreshCommands(IEnumerable<IUICommand?> commands)
    {
        foreach (var command in commands)
        {
            command?.Refresh();
        }
    }
    protected bool IsRemoteAssistanceBlockingExecution() => RemoteAssistanceStatus.Value.IsBlockingExecution;

    protected void ResetPlayingStimulusOnConnectionLost()
    {
        // Outside reverse mode, releasing the stimulus stops the tone. In reverse mode a false
        // StimulusPressed would mean playing, so the flag is left alone.
        if (!IsReverseModeActive)
        {
            StimulusPressed = false;
        }
    }

    protected void HandleConnectionLostMessage(InstrumentStatusData instrumentStatus)
    {
        // Flags only ever get set here; a side reported as connected does not clear an earlier
        // loss before the dialog is shown.
        if (instrumentStatus.LeftStatus == InstrumentConnectionStatus.Disconnected)
        {
            isConnectionLost.Assign(StrictSide.Left, true);
        }

        if (instrumentStatus.RightStatus == InstrumentConnectionStatus.Disconnected)
        {
            isConnectionLost.Assign(StrictSide.Right, true);
        }

        if (!isConnectionLost.Left && !isConnectionLost.Right)
        {
            return;
        }

        // The text is passed as a method, so it is built from the flags while they still hold the
        // lost sides. The flags and the shown marker are reset right after ShowModal returns.
        if (!connectionErrorMessageIsShown)
        {
            OnBeforeConnectionLostMessageShown();

            connectionErrorMessageIsShown = true;
            ConfirmationService.Value.Builder()
                .WithTitleAndContent(() => GetLocalizedString("String.InSituAudiometry.ConnectionLostCaption"),
                    GetConnectionLostErrorMessage)
                .WithCommands(new Dictionary<string, Action>
                {
                    {
                        "Ok", () =>
                        {
                            connectionErrorMessageIsShown = false;
                        }
                    }
                })
                .WithSeverity(Severity.Alert)
                .WithToken(ConnectionLostToken)
                .ShowModal();

            isConnectionLost.Assign(StrictSide.Left, false);
            isConnectionLost.Assign(StrictSide.Right, false);

            connectionErrorMessageIsShown = false;
        }
        else
        {
            // A call that arrives while the dialog is shown and finds both sides lost asks for the
            // dialog text to be refreshed, so it can switch to the both-sides message.
            if (isConnectionLost.Left && isConnectionLost.Right)
            {
                PublishEvent(new ConfirmationDialogMessageRefreshSuggestedUiEvent());
            }
        }
    }

    protected virtual void OnBeforeConnectionLostMessageShown()
    {
    }

    protected void CloseConnectionLost()
    {
        ConfirmationService.Value.CloseConfirmations(ConnectionLostToken);
    }

    private string GetConnectionLostErrorMessage()
    {
        // Returns an empty string when neither side is flagged. A single lost side fills the
        // side-name template with the localized name of that side.
        var isConnectionLostErrorMessage = string.Empty;

        if (isConnectionLost.Left && isConnectionLost.Right)
        {
            isConnectionLostErrorMessage = GetLocalizedString("String.InSituAudiometry.ConnectionLostMessage.BothSides");
        }
        else if (isConnectionLost.Left)
        {
            var connectionLostMessageTemplate = GetLocalizedString("String.InSituAudiometry.ConnectionLostMessage.Format(Side)");
            var sideName = GetLocalizedString("String.Common.SideName.Left");
            isConnectionLostErrorMessage = string.Format(CultureInfo.CurrentCulture, connectionLostMessageTemplate, sideName);
        }
        else if (isConnectionLost.Right)
        {
            var connectionLostMessageTemplate = GetLocalizedString("String.InSituAudiometry.ConnectionLostMessage.Format(Side)");
            var sideName = GetLocalizedString("String.Common.SideName.Right");

            isConnectionLostErrorMessage = string.Format(CultureInfo.CurrentCulture, connectionLostMessageTemplate, sideName);
        }

        return isConnectionLostErrorMessage;
    }

    public override void CleanupAfterClosing()
    {
        // Marked cleaned first. Navigation blocks, the detect-connect block and any event lock are
        // then released before base cleanup, both sides are uninitialized, and the mode is reset
        // to Disabled.
        IsCleaned = true;
        NavigationManager.Value.ReleaseElements(BlockedElements, NavigationManagerContext);

        UnblockDetectConnect();

        UnlockNoahEvents();
        base.CleanupAfterClosing();
        Sides.Left.Uninitialize();
        Sides.Right.Uninitialize();

        RestartIsaModeDisabled();
    }

    protected void BlockDetectConnect()
    {
        // Blocks only the detect-connect button, under the same context that UnblockDetectConnect
        // releases.
        NavigationManager.Value.BlockElements(new List<string> { "DetectConnectButton" }, NavigationManagerContext);
    }

    protected void UnblockDetectConnect()
    {
        NavigationManager.Value.ReleaseElements(new List<string> { "DetectConnectButton" }, NavigationManagerContext);
    }

    protected IPerformanceSensor Sensor(string name, string? description = null)
    {
        // Returns a new sensor each time; callers dispose it, as OnInSituAudiometryStateChanged
        // does with using.
        return LoggingExtensions.Logger<CommonIsaViewModel>().CreatePerformanceSensor(name, description);
    }

    protected void SaveData()
    {
        // Activity is logged when any audiogram type other than Ucl, on either side, now exists
        // without an original. A separate update entry is logged when an original existed and has
        // changed or been removed.
        if (IsAudiogramCreated(AudiometrySource))
        {
            OfficeLoggingDataManager.Value.AddHipaaActivityLog(FittingSupport.Value.ClientId,
            OfficeHipaaActivityType.ViewPatientInSituAudiogram);
        }

        if (IsAudiogramUpdatedOrRemoved(AudiometrySource))
        {
            OfficeLoggingDataManager.Value.AddHipaaActivityLog(FittingSupport.Value.ClientId,
                OfficeHipaaActivityType.UpdatePatientInSituAudiogram);
        }

        // In-situ data is written only when it changed on either side. Sides with no in-situ
        // points stay unassigned in the sideable, the changes are saved in the source, and the
        // close hook is told closing is allowed.
        if (AudiometrySource.HasAudiogramChanged(StrictSide.Left, AudiogramType.InSitu) ||
            AudiometrySource.HasAudiogramChanged(StrictSide.Right, AudiogramType.InSitu))
        {
            var blAudiogram = new Sideable<BlAudiogram>();
            foreach (var side in AudiometrySource.Audiogram.Sides)
            {
                if (AudiometrySource.Audiogram[side][AudiogramType.InSitu].Count <= 0)
                {
                    continue;
                }

                blAudiogram.Assign(side, new BlAudiogram());
                CopyAudiogramToBlAudiogram(AudiometrySource.Audiogram[side][AudiogramType.InSitu], blAudiogram.Value(side));
            }

            ClinicalDataManager.Value.SetInSituAudiogram(FittingSupport.Value.SessionId, blAudiogram);
            AudiometrySource.SaveChanges();
            SetCanClose(true);
        }

        // The use-in-situ setting is written on every save, even when no audiogram changed.
        ClinicalDataManager.Value.SetUseInSituAudiogramSetting(FittingSupport.Value.SessionId, UseInSituAudiogram, true);
    }

    /// <summary>
    /// Hook through which SaveData reports that the view may close.
    /// </summary>
    protected virtual void SetCanClose(bool value)
    {

    }

    protected bool IsAnySelectedNotConnected()
    {
        // True when any selected side has no connection.
        return Sides.Left.IsInstrumentSelected && !InstrumentStatusData.LeftIsConnected ||
               Sides.Right.IsInstrumentSelected && !InstrumentStatusData.RightIsConnected;
    }

    protected bool AreAllSelectedSupported()
    {
        var isSupported =
            InSituAudiometryManager.Value.AreInstrumentsSupported(FittingSupport.Value.SessionId).OrElse(new Sideable<bool>());

        // Selection must equal support on each side. For example, left selected and supported with
        // right neither selected nor supported gives true, while right unselected but supported
        // gives false.
        return Sides.Right.IsInstrumentSelected == isSupported.Right &&
               Sides.Left.IsInstrumentSelected == isSupported.Left;
    }

    /// <summary>
    /// Normal (Active) mode needs no auto-fit results, selection matching support, and no side
    /// charging.
    /// </summary>
    protected virtual bool CanGoToNormalModeWhenConnected() => !HasAutoFitResults() &&
                                                               AreAllSelectedSupported() &&
                                                               !InstrumentStatusData.AnyIsCharging;

    protected bool AnyHasDifferentSettingsConflict(ConnectionStatusChangedEvent e)
    {
        // True when any connected instrument lists the side-reflects-fitting conflict.
        return e.ConnectionInfo.AsEnumerable().Any(x =>
            x.Conflicts != null && x.Conflicts.Contains(ConnectConflictType.SideReflectsFittingConflict));
    }

    protected bool AreAllSelectedConnected()
    {
        // Selection must equal connection per side, and at least one side must be connected, so
        // neither selected nor connected gives false.
        return Sides.Left.IsInstrumentSelected == InstrumentStatusData.LeftIsConnected &&
               Sides.Right.IsInstrumentSelected == InstrumentStatusData.RightIsConnected &&
               InstrumentStatusData.AnyIsConnected;
    }

    protected void UpdateAudiogramData()
    {
            Sides.Left.UpdateAudiogramData();
            Sides.Right.UpdateAudiogramData();
    }

    protected void UpdateSidesFromCurrent(UpdateSidesAction action)
    {
        // Connect info from the manager is forced into the status as connected before the derived
        // side update runs, so the update sees fresh connection flags.
        var connectInfo = ConnectManager.Value.GetConnectInfo(FittingSupport.Value.SessionId);
        InstrumentStatusData.ForceUpdateAsConnected(connectInfo.Left, connectInfo.Right);
        UpdateSides(action);
    }

    protected void EnterInSituMode(ObservableSideable<EnterInSituModeReason>? reasons)
    {
        // Only connected sides enter the mode; a missing reasons sideable means Open for each
        // side. Talk-over is turned off afterwards, which also refreshes commands and tone types.
        if (InstrumentStatusData.LeftIsConnected)
        {
            InSituAudiometryManager.Value.EnterInSituMode(FittingSupport.Value.SessionId, StrictSide.Left,
                reasons?.Left ?? EnterInSituModeReason.Open);
        }

        if (InstrumentStatusData.RightIsConnected)
        {
            InSituAudiometryManager.Value.EnterInSituMode(FittingSupport.Value.SessionId, StrictSide.Right,
                reasons?.Right ?? EnterInSituModeReason.Open);
        }

        TalkOverEnabled = false;
    }

    protected void UpdateCurrentSideBasedOnConnectionConditionally()
    {
        // When selection does not match support, the current side is left as it is.
        var tempCurrentSide = CurrentSide;

        if (!AreAllSelectedSupported())
        {
            return;
        }

        var isConnected = tempCurrentSide == StrictSide.Left
            ? InstrumentStatusData.LeftIsConnected
            : InstrumentStatusData.RightIsConnected;

        // The current side is kept when it is selected and connected; otherwise the side is
        // recomputed from connection state.
        if (Sides.Value(tempCurrentSide).IsInstrumentSelected & isConnected)
        {
            UpdateCurrentSide(tempCurrentSide);
        }
        else
        {
            UpdateCurrentSideBasedOnConnection();
        }
    }

    protected void UpdateCurrentSideBasedOnConnection()
    {
        if (!AreAllSelectedSupported())
        {
            return;
        }

        // Starts with Right when it is selected, otherwise Left. If any side is connected, the
        // connection decides instead: Right when it is connected, else Left. For example, both
        // connected gives Right, only left connected gives Left, and nothing connected with right
        // unselected gives Left.
        var side = StrictSide.Right;
        if (!Sides.Right.IsInstrumentSelected)
        {
            side = StrictSide.Left;
        }

        if (InstrumentStatusData.AnyIsConnected)
        {
            side = StrictSide.Left;
            if (InstrumentStatusData.RightIsConnected)
            {
                side = StrictSide.Right;
            }
        }

        UpdateCurrentSide(side);
    }

    protected virtual void UpdateCurrentSide(StrictSide side)
    {
        CurrentSide = side;
        Sides.Left.UpdateIsCurrent(side == StrictSide.Left);
        Sides.Right.UpdateIsCurrent(side == StrictSide.Right);
        // Clearing the previous stimulus makes the next stimulus change on this side always count
        // as new in OnStimulusChanged.
        Sides.Value(side).Graph.PreviousStimulus = null;
        PlayingStimulusRightCommand?.Refresh();
        PlayingStimulusLeftCommand?.Refresh();
    }


    private void UpdateStateBasedOnBatteryChargingState()
    {
        // Without charger support both battery methods return before touching
        // InstrumentStatusData. This one only records charging state and never changes the mode.
        if (!EvaluateCondition("IsFittingInTheChargerSupported"))
        {
            return;
        }

        var batteryMode = BatteryManager.Value.IsBatteryCharging(ActiveFittingSessionId);

        InstrumentStatusData.UpdateWithChargingInformation(batteryMode);
    }

    protected void UpdateIsaModeBasedOnBatteryChargingState()
    {
        if (!EvaluateCondition("IsFittingInTheChargerSupported"))
        {
            return;
        }

        var batteryMode = BatteryManager.Value.IsBatteryCharging(ActiveFittingSessionId);

        InstrumentStatusData.UpdateWithChargingInformation(batteryMode);

        // Any charging side makes the view leave its current mode and refresh the mode-disabled
        // state. With no side charging, the mode is entered only when it is not Active and
        // CanGoToNormalModeWhenConnected allows it.
        if (batteryMode.Any(charging => charging))
        {
            if (IsaModeCurrent != CommonViewIsaMode.Disabled)
            {
                // exit isa mode
                UpdateSides(UpdateSidesAction.ExitIsaMode);
                IsInSituModeActivatedDisabledLocal = false;
                UpdateIsaModeDisabled();
            }
        }
        else if (IsaModeCurrent != CommonViewIsaMode.Active && CanGoToNormalModeWhenConnected())
        {
            // enter isa mode
            UpdateSides(UpdateSidesAction.EnterIsaMode);
        }
    }

    protected void ExecuteStoreValue()
    {
        // With no stimulus on the current side nothing is stored.
        if (AudiometrySource.Stimulus[CurrentSide] is not { } stimulus)
        {
            return;
        }

        Sides.Value(CurrentSide).Graph.UpdateInSituPoint(stimulus.Frequency, stimulus.Value);
    }

    protected void UpdatePlayingState(bool forceRestart = false)
    {
        // The tone should play when exactly one of StimulusPressed and IsReverseModeActive is
        // true, some selected side is in in-situ mode and talk-over is off. For example, pressed
        // with no reverse mode plays, and released with reverse mode also plays.
        if ((StimulusPressed ^ IsReverseModeActive) && IsAnySelectedInInSituMode && !TalkOverEnabled)
        {
            // Without forceRestart an already playing tone is left running; with it the tone is
            // played again, so a new stimulus or tone type takes effect.
            if (forceRestart || TonePlaybackState == TonePlaybackState.Stopped)
            {
                // to restart tone
                PlayToneInternal();
            }
        }
        else if (TonePlaybackState == TonePlaybackState.Playing)
        {
            StopToneInternal();
        }
    }

    private void PlayToneInternal()
    {
        // it ensures that play tone response step will be saved
        if (AudiometrySource.Stimulus[CurrentSide] is not { } stimulus)
        {
            return;
        }

        // In automatic store mode the store command runs first, if it can, so the played point is
        // kept in the in-situ graph.
        if (!IsValueStoredManually)
        {
            ExecuteIfAllowed(StoreValueCommand);
        }

        // The play entry is recorded before the manager call, with the current tone type and the
        // stimulus values.
        AddToneStatisticsEntry(ToneAction.Play, CurrentSide, stimulus.Frequency, stimulus.Value, currentToneType);

        InSituAudiometryManager.Value.PlayTone(FittingSupport.Value.SessionId, CurrentSide, currentToneType,
            stimulus.Frequency, stimulus.Value);
        TonePlaybackState = TonePlaybackState.Playing;

        RefreshCommands(PlayingStimulusCommands);
    }

    private void StopToneInternal()
    {
        // The stimulus may be null here, so the stop entry may carry null frequency and level. The
        // manager is still told to stop.
        var stimulus = AudiometrySource.Stimulus[CurrentSide];
        var frequency = stimulus?.Frequency;
        var value = stimulus?.Value;

        AddToneStatisticsEntry(ToneAction.Stop, CurrentSide, frequency, value, currentToneType);

        InSituAudiometryManager.Value.StopTone(FittingSupport.Value.SessionId);
        TonePlaybackState = TonePlaybackState.Stopped;

        RefreshCommands(PlayingStimulusCommands);
    }

    protected bool IsRemoteAssistanceOff() => RemoteAssistanceStatus.Value.IsOff;

    protected bool IsRemoteAssistanceIsVisitStarted() => RemoteAssistanceStatus.Value.IsVisitStarted;

    protected void ExecuteTalkOver()
    {
        // This runs after TalkOverEnabled has changed. When it is on, UpdatePlayingState sees
        // talk-over and stops any tone before talk-over is enabled. When it is off, talk-over is
        // disabled first and the update may then resume a still-pressed tone.
        if (TalkOverEnabled)
        {
            UpdatePlayingState();
            Sides.Value(CurrentSide).ToggleVisibilityStimulusCurves(false);
            InSituAudiometryManager.Value.EnableTalkOver(FittingSupport.Value.SessionId);
        }
        else
        {
            Sides.Value(CurrentSide).ToggleVisibilityStimulusCurves(true);
            InSituAudiometryManager.Value.DisableTalkOver(FittingSupport.Value.SessionId);
            UpdatePlayingState();
        }

        // Both properties depend on TalkOverEnabled, so bindings are told to read them again.
        RaisePropertyChanged(nameof(TalkOverToolTip));
        RaisePropertyChanged(nameof(CanPlayTones));
    }

    protected void ExecutePresentStimulusOnButtonDown()
    {
        // Pressing without reverse mode starts the tone; with reverse mode, pressing stops it.
        StimulusPressed = true;
        UpdatePlayingState();
    }

    protected void StopTone()
    {
        // Releasing the stimulus without reverse mode stops the tone; with reverse mode, releasing
        // starts it.
        StimulusPressed = false;
        UpdatePlayingState();
    }

    protected void ExecutePresentStimulusOnButtonUp()
    {
        StopTone();
    }

    private void AddToneStatisticsEntry(ToneAction action, StrictSide side, double? frequency, double? value,
        ToneType toneType)
    {
        // The first set is created on demand, so entries can be recorded before
        // InitializeToneStatisticsEntries has run.
        if (!toneStatisticsEntries.Any())
        {
            AddNewToneStatisticsEntriesSet();
        }

        toneStatisticsEntries.Last().Add(new InSituAudiometryToneStatisticsEntry(action, side, frequency, value, toneType));
    }


    protected void LogInSituAudiometryToneStatisticsEvent()
    {
        // Nothing is sent when every set is empty. The flag passed along is true whenever remote
        // assistance is not off, and all sets are cleared after sending.
        if (!HasAnyToneStatisticsEntry())
        {
            return;
        }

        UsageLogging.Value.LogInSituAudiometryToneStatisticsEvent(GetToneStatisticsEntries(),
            !IsRemoteAssistanceOff());
        ClearToneStatisticsEntries();
    }

    protected void InitializeToneStatisticsEntries()
    {
        // Starts with exactly one empty set.
        ClearToneStatisticsEntries();
        AddNewToneStatisticsEntriesSet();
    }

    private void ClearToneStatisticsEntries()
    {
        toneStatisticsEntries.Clear();
    }

    protected void AddNewToneStatisticsEntriesSet()
    {
        // A new set is added only when none exists or the last one has entries, so empty sets do
        // not pile up. For example, [[play, stop]] becomes [[play, stop], []], while [[play], []]
        // stays unchanged.
        if (toneStatisticsEntries.Count == 0 || toneStatisticsEntries.Last().Count > 0)
        {
            toneStatisticsEntries.Add([]);
        }
    }

    private bool HasAnyToneStatisticsEntry()
    {
        return toneStatisticsEntries.Any(x => x.Count > 0);
    }

    private InSituAudiometryToneStatisticsEntry[][] GetToneStatisticsEntries()
    {
        // Each set becomes an array, in recording order.
        return toneStatisticsEntries.Select(x => x.ToArray()).ToArray();
    }

    /// <summary>
    /// Local flag for the in-situ-activated-disabled state. UpdateIsaModeDisabled raises a change
    /// for it, and the battery logic and RestartIsaModeDisabled clear it.
    /// </summary>
    public bool IsInSituModeActivatedDisabledLocal
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    protected void RestartIsaModeDisabled()
    {
        IsInSituModeActivatedDisabledLocal = false;
        IsaModeSwitchRestartToDefaults();
    }


    protected virtual bool IsAnyRequiredNormalAudiogramMissing(IAudiogramDataProvider audiogramDataProvider)
    {
        var sideableAudiogramSet = audiogramDataProvider.GetSessionAudiogram();
        // True when a selected side has no Ac audiogram points; an unselected side is never
        // checked.
        return Sides.Left.IsInstrumentSelected &&
               !sideableAudiogramSet.Audiograms[StrictSide.Left][AudiogramType.Ac].Any() ||
               Sides.Right.IsInstrumentSelected &&
               !sideableAudiogramSet.Audiograms[StrictSide.Right][AudiogramType.Ac].Any();
    }
    public double NoiseLevelValue { get => GetBackingValue<double>(); set => SetBackingValue(value); }
    public double NoiseLevelSafeValue { get => GetBackingValue<double>(); set => SetBackingValue(value); }
    public Severity NoiseLevelSeverity { get => GetBackingValue<Severity>(); set => SetBackingValue(value); }
    public bool IsNoiseLevelTimeoutError { get => GetBackingValue<bool>(); set => SetBackingValue(value); }
    public double NoiseLevelMinimumValue { get => GetBackingValue<double>(); private set => SetBackingValue(value); }
    public double NoiseLevelMinimumPossibleValue { get => GetBackingValue<double>(); private set => SetBackingValue(value); }
    public double NoiseLevelMaximumPossibleValue { get => GetBackingValue<double>(); private set => SetBackingValue(value); }

    /// <summary>
    /// The indicator should run only in ActiveDisabled, with no switch pending, and when the
    /// mode-disabled toggle could execute.
    /// </summary>
    public bool IsNoiseLevelIndicatorRunningRequired =>
        CommonViewIsaMode.ActiveDisabled == IsaModeCurrent &&
        !IsaModeSwitchingInProgress && CanExecuteIsaModeDisabledToggle();

    /// <summary>
    /// The toggle additionally needs every selected instrument connected with a valid connection
    /// and no side charging.
    /// </summary>
    protected bool CanExecuteIsaModeDisabledToggle() =>
        IsInteractionWithIsaModeDisabledToggleAllowed() && AreAllSelectedInstrumentsConnectedAndConnectionIsValid() &&
        !InstrumentStatusData.AnyIsCharging;

    private void UpdateNoiseLevelIndicator()
    {
        if (NoiseLevelIndicator == null)
        {
            return;
        }

        // The indicator stops when a switch is pending, the mode is not ActiveDisabled, in-situ
        // mode is activated, the toggle is not possible or the view is closing. Otherwise it
        // starts when it is required.
        var smthBlocksIsaModeDisabled = IsaModeSwitchingInProgress ||
                                        CommonViewIsaMode.ActiveDisabled != IsaModeCurrent ||
                                        IsInSituModeActivated ||
                                        !CanExecuteIsaModeDisabledToggle() ||
                                        IsClosing;


        var noiseLevelIndicatorRequired = IsNoiseLevelIndicatorRunningRequired;
        if (!smthBlocksIsaModeDisabled && noiseLevelIndicatorRequired)
        {
            NoiseLevelIndicator.StartExecution();
        }
        else
        {
            NoiseLevelIndicator.StopExecution();
        }
    }

    private void InitializeNoiseLevelIndicator()
    {
        // Calibration results arrive through the Calibrated event handled by
        // OnNoiseLevelIndicatorCalibrated.
        NoiseLevelIndicator.Calibrate();
    }

    private void OnNoiseLevelIndicatorCalibrated(object? sender, InSituNoiseLevelCalibrationEventArgs e)
    {
        // A new calibration sets the range and safe value from the event, resets the current value
        // to 0 and clears any timeout error.
        NoiseLevelSafeValue = e.NoiseLevelSafeValue;
        NoiseLevelValue = 0.0;
        NoiseLevelMaximumPossibleValue = e.MaximumPossibleNoiseValue;
        NoiseLevelMinimumValue = e.MinimumNoiseValue;
        NoiseLevelMinimumPossibleValue = e.MinimumPossibleNoiseValue;
        IsNoiseLevelTimeoutError = false;
    }

    private void NoiseLevelChanged(object? sender, InSituNoiseLevelEventArgs e)
    {
        // Each reading updates the severity, the value and the timeout flag together.
        NoiseLevelSeverity = e.NoiseLevelSeverity;
        NoiseLevelValue = e.NoiseValue;
        IsNoiseLevelTimeoutError = e.IsTimeoutError;
    }

    protected virtual void UpdateIsaModeDisabled()
    {
        // Refreshes the toggle command and the related properties, then starts or stops the
        // indicator to match the new state.
        IsaModeDisabledToggleCommand?.Refresh();
        RaisePropertyChanged(nameof(IsInSituModeActivatedDisabledLocal));
        RaisePropertyChanged(nameof(IsNoiseLevelIndicatorRunningRequired));
        UpdateNoiseLevelIndicator();
    }

    private void SetInitialValuesOfNoiseIndicator()
    {
        NoiseLevelSeverity = Severity.Good;
        NoiseLevelMinimumPossibleValue = 0.0;
        NoiseLevelMinimumValue = 0.0;
        NoiseLevelMaximumPossibleValue = 1.0;
        NoiseLevelSafeValue = 1.0;
        NoiseLevelValue = 0.0;
        IsNoiseLevelTimeoutError = false;
    }

    protected void UpdateInSituAudiometryAudiogram()
    {
        // Both sides are cleared first, so a null in-situ audiogram from the clinical data manager
        // leaves both sides empty.
        AudiometrySource.ClearAudiogramSet(StrictSide.Right);
        AudiometrySource.ClearAudiogramSet(StrictSide.Left);

        var blAudiogram = ClinicalDataManager.Value.GetInSituAudiogram(FittingSupport.Value.SessionId);
        if (blAudiogram == null)
        {
            return;
        }

        // Only sides present in the business-logic audiogram are converted and added as in-situ
        // audiograms.
        foreach (var side in blAudiogram.StrictSides())
        {
            var uiAudiogram = new Audiogram();
            CopyBlAudiogramToAudiogram(blAudiogram.Value(side), uiAudiogram);

            AudiometrySource.AddAudiogram(side, AudiogramType.InSitu, uiAudiogram);
        }
    }

    private static void CopyAudiogramToBlAudiogram(IEnumerable<AudiogramPoint> uiAudiogram, BlAudiogram blAudiogram)
    {
        // Frequencies and values are built as parallel arrays in point order. Tags are collected
        // only for points that carry one, so the tag array may be shorter than the point arrays.
        var measurementPointTags = new List<MeasurementPointTag>();
        var frequencies = new List<double>();
        var values = new List<double>();

        foreach (var point in uiAudiogram)
        {
            frequencies.Add(point.Frequency);
            values.Add(point.Value);
            if (point.MeasurementPointTag != null)
            {
                // The tag string is parsed as an AudiogramMeasurementTag name; Enum.Parse throws
                // on a name it does not know.
                measurementPointTags.Add(new MeasurementPointTag
                {
                    Frequency = point.Frequency,
                    MeasurementTag = (AudiogramMeasurementTag)Enum.Parse(typeof(AudiogramMeasurementTag),
                        point.MeasurementPointTag)
                });
            }
        }

        blAudiogram.Frequencies = frequencies.ToArray();
        blAudiogram.Values = values.ToArray();
        blAudiogram.MeasurementPointTags = measurementPointTags.ToArray();
    }

    private static void CopyBlAudiogramToAudiogram(BlAudiogram blAudiogram, Audiogram audiogram)
    {
        // Each frequency updates an existing point or adds a new one, pairing Frequencies[i] with
        // Values[i], so Values needs at least as many entries as Frequencies.
        for (var i = 0; i < blAudiogram.Frequencies.Length; i++)
        {
            if (audiogram.ContainsPoint(blAudiogram.Frequencies[i]))
            {
                audiogram.UpdatePoint(blAudiogram.Frequencies[i], blAudiogram.Values[i]);
            }
            else
            {
                audiogram.AddPoint(blAudiogram.Frequencies[i], blAudiogram.Values[i]);
            }
        }

        // Tags are optional. Each one is written back as its enum name onto the point at its
        // frequency.
        if (blAudiogram.MeasurementPointTags is not null)
        {
            foreach (var measurementPointTag in blAudiogram.MeasurementPointTags)
            {
                var measurementTag = measurementPointTag.MeasurementTag.ToString();
                audiogram.UpdatePoint(measurementPointTag.Frequency, measurementTag);
            }
        }
    }

    /// <summary>
    /// Every known audiogram type except Ucl, so Ucl changes never produce activity log entries.
    /// </summary>
    private static IEnumerable<AudiogramType> AudiogramTypes =>
        AudiogramSupport.AudiologicalConstants.AudiogramTypes.Where(type => type != AudiogramType.Ucl);

    private static bool CheckAudiogram(AudiometrySource source, Func<AudiometrySource, StrictSide, AudiogramType, bool> predicate)
    {
        // True as soon as the predicate holds for any type on either side.
        return new[] {StrictSide.Left, StrictSide.Right}.Any(side => 
                AudiogramTypes.Any(audiogramType => predicate.Invoke(source, side, audiogramType)));
    }

    private static bool IsAudiogramCreated(AudiometrySource source)
    {
        return CheckAudiogram(source, IsAudiogramCreated);
    }

    private static bool IsAudiogramCreated(AudiometrySource source, StrictSide side, AudiogramType type)
    {
        // Created means the source has an audiogram of this type now but had no original one.
        return !source.HasOriginalAudiogram(side, type) && source.HasAudiogram(side, type);
    }

    private static bool IsAudiogramUpdatedOrRemoved(AudiometrySource source)
    {
        return CheckAudiogram(source, IsAudiogramUpdatedOrRemoved);
    }

    private static bool IsAudiogramUpdatedOrRemoved(AudiometrySource source, StrictSide side, AudiogramType type)
    {
        // Updated or removed means an original existed and the source reports a change against it.
        return source.HasOriginalAudiogram(side, type) && source.HasAudiogramChanged(side, type);
    }

    protected void InvalidateAutoFitResults()
    {
        // Clearing the cache makes the next HasAutoFitResults ask the auto-fit manager again.
        AutoFitResultsAvailable = null;
    }

    protected bool HasAutoFitResults()
    {
        // The manager is queried only while the cache is null. For example, a first call that
        // returns false keeps returning false until InvalidateAutoFitResults runs.
        AutoFitResultsAvailable ??= AutoFitManager.Value.HasAutoFitResults(FittingSupport.Value.SessionId);
        return AutoFitResultsAvailable.Value;
    }
}
}
