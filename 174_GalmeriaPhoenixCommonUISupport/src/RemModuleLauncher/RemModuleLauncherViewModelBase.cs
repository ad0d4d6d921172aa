/*
 * Drives one start command that launches an external REM module for the active fitting session.
 * Initialize caches several readiness flags from the injected services, then builds the command
 * with CanExecuteLaunchModule and IsLaunchModuleAvailable as its delegates, and starts at once
 * when the autostart preference is on. Launching takes two steps: ResolveModule picks a module and
 * requests a REM session, and the session-opened event then triggers LaunchModule. Event handlers
 * update the cached flags and refresh the command, and derived classes supply the three dialogs
 * shown when a launch fails.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences; // PreferenceChangedEvent
using ProgramSlot = Galmeria.Phoenix.BusinessLogic.ProgramSlot; // the slot ITinnitusSupport takes
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;

#pragma warning disable CA1303

namespace Galmeria.Phoenix.CommonUI.Support.RemModuleLauncher;

/// <summary>
/// Base class for Rem Module Launcher ViewModels.
/// Contains all shared logic between Fitting and Benchmarking environments.
/// </summary>
public abstract class RemModuleLauncherViewModelBase : PhoenixViewModelBase
{
    private readonly Lazy<IAutoFitModuleResolver> moduleResolver;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<IRemSystemLauncher> remSystemLauncher;
    private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
    private readonly Lazy<IOfficeSystemManager> officeSystemManager;
    private readonly Lazy<IAutoFitPreferencePathProvider> preferencePathProvider;
    private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    private readonly Lazy<IProgramInfoProvider> programInfoProvider;
    private readonly Lazy<IProgramManager> programManager;
    private readonly Lazy<IBatteryManager> batteryManager;
    /// <summary>
    /// Module name read from preferences. Null, empty or "VerifitLink" gives the default label in
    /// ResolveLabel.
    /// </summary>
    private string? selectedModuleName;
    /// <summary>
    /// Set by the module-activated event. Cleared by the store-completed, disconnect,
    /// connection-lost, already-running, not-supported and error events. While it is true,
    /// launching is blocked and ConfirmClosing stores data first.
    /// </summary>
    private bool isModuleActive;
    /// <summary>
    /// Set while a module is being resolved or a session is opening, which blocks a second launch.
    /// Cleared when resolution yields no module name, and by the activated, disconnect,
    /// already-running, not-supported and error events.
    /// </summary>
    private bool isOpeningInProgress;
    /// <summary>
    /// Cached once in Initialize; no handler here updates it.
    /// </summary>
    private bool hasAnyImc2Module;
    private bool hasConnectedInstruments;
    private bool isMicrophoneMuted;
    private bool isTelecoilOnlyProgram;
    /// <summary>
    /// Holds the inverse of a check: it is true when IsBatteryCharging returns an empty sequence
    /// for the session.
    /// </summary>
    private bool isBatteryNotCharging;
    public IUICommand StartRemModule { get; protected set; }

    /// <summary>
    /// Only stores the lazies. No service is resolved here, so the first access happens in
    /// Initialize.
    /// </summary>
    protected RemModuleLauncherViewModelBase(
        Lazy<IFittingSupport> fittingSupport,
        IViewModelSupport viewModelSupport,
        Lazy<IRemSystemLauncher> remSystemLauncher,
        Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
        Lazy<IOfficeSystemManager> officeSystemManager,
        Lazy<IAutoFitPreferencePathProvider> preferencePathProvider,
        Lazy<IKnowConnectedSides> connectedSidesInfo,
        Lazy<IAutoFitModuleResolver> moduleResolver,
        Lazy<ITinnitusSupport> tinnitusSupport,
        Lazy<IProgramInfoProvider> programInfoProvider,
        Lazy<IProgramManager> programManager,
        Lazy<IBatteryManager> batteryManager)
        : base(viewModelSupport)
    {
        this.moduleResolver = moduleResolver;
        this.fittingSupport = fittingSupport;
        this.remSystemLauncher = remSystemLauncher;
        this.autoFitPreferenceManager = autoFitPreferenceManager;
        this.officeSystemManager = officeSystemManager;
        this.preferencePathProvider = preferencePathProvider;
        this.connectedSidesInfo = connectedSidesInfo;
        this.tinnitusSupport = tinnitusSupport;
        this.programInfoProvider = programInfoProvider;
        this.programManager = programManager;
        this.batteryManager = batteryManager;
    }

    /// <summary>
    /// Gets a value indicating whether standalone task is available.
    /// </summary>
    private bool IsStandalone => EvaluateCondition(nameof(IsStandalone), ActiveFittingSessionId);

    /// <inheritdoc />
    public override void Initialize()
    {
        base.Initialize();
        // Every readiness flag is cached here, and later events update it. CanExecuteLaunchModule
        // reads only these cached values and never queries the services itself.
        selectedModuleName = autoFitPreferenceManager.Value.GetModuleName();
        hasConnectedInstruments = connectedSidesInfo.Value.ConnectedSides.Any();
        hasAnyImc2Module = officeSystemManager.Value.GetModuleList(fittingSupport.Value.Connection, OfficeModuleType.All).Any();
        isMicrophoneMuted = tinnitusSupport.Value.IsMicrophoneMuted(fittingSupport.Value.SessionId, ProgramSlot.MasterPrograms);
        isTelecoilOnlyProgram = programInfoProvider.Value.IsCoilOnlyProgram(programManager.Value.GetActiveProgramTemplate(fittingSupport.Value.SessionId));
        // An empty result from IsBatteryCharging counts as not charging, which allows the launch
        // on this condition.
        isBatteryNotCharging = !batteryManager.Value.IsBatteryCharging(fittingSupport.Value.SessionId).Any();

        // The command must exist before the autostart check below, because ResolveModule calls
        // StartRemModule.Refresh.
        StartRemModule = new UICommand(
           ResolveModule,
           CanExecuteLaunchModule,
           IsLaunchModuleAvailable);
        StartRemModule.SetResourceLabelDelegate(ResolveLabel);

        // Autostart runs only when every launch condition already holds. For example, if the
        // preference is on but the microphone is muted, the module stays closed until the user
        // runs the command.
        if (autoFitPreferenceManager.Value.GetExternalRemModuleAutostart() && CanExecuteLaunchModule())
        {
            ResolveModule();
        }
    }

    /// <summary>
    /// Confirms closing of the Fitting or Benchmarking session.
    /// </summary>
    /// <param name="statesToEnter">List of states.</param>
    /// <returns>Flag that specifies if closing is confirmed or not.</returns>
    public override bool ConfirmClosing(string[] statesToEnter)
    {
        // Only an active module's data is stored here. Completion arrives later as
        // RemStoreDataCompletedEvent, which clears isModuleActive, and the base confirmation runs
        // either way.
        if (isModuleActive)
        {
            remSystemLauncher.Value.StoreData(this.ActiveFittingSessionId);
        }

        return base.ConfirmClosing(statesToEnter);
    }

    /// <summary>
    /// Shows the not supported dialog.
    /// </summary>
    public abstract void ShowNotSupportedDialog();

    /// <summary>
    /// Shows the already running dialog.
    /// </summary>
    public abstract void ShowAlreadyRunningDialog();

    /// <summary>
    /// Shows the error dialog.
    /// </summary>
    public abstract void ShowErrorDialog();

    /// <inheritdoc />
    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // Each subscription here has a matching unsubscribe in UnsubscribeFromEvents, so a new
        // handler must be added in both places.
        this.SubscribeToEvent<RemModuleDisconnectedEvent>(OnRemModuleDisconnected);
        this.SubscribeToEvent<RemModuleAlreadyRunningEvent>(OnRemModuleAlreadyRunning);
        this.SubscribeToEvent<RemLaunchSessionOpenedEvent>(OnRemLaunchSessionOpened);
        this.SubscribeToEvent<RemModuleConnectionLostEvent>(OnRemModuleConnectionLost);
        this.SubscribeToEvent<RemLaunchNotSupportedEvent>(OnCapabilityChanged);
        this.SubscribeToEvent<RemModuleActivatedEvent>(OnRemModuleActivated);
        this.SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        this.SubscribeToEvent<RemLaunchErrorOccuredEvent>(this.RemLaunchErrorOccured);
        this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        this.SubscribeToEvent<RemStoreDataCompletedEvent>(OneStoreDataCompleted);
        this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        this.SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
    }

    /// <inheritdoc />
    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        this.UnsubscribeFromEvent<RemModuleDisconnectedEvent>(OnRemModuleDisconnected);
        this.UnsubscribeFromEvent<RemModuleAlreadyRunningEvent>(OnRemModuleAlreadyRunning);
        this.UnsubscribeFromEvent<RemLaunchSessionOpenedEvent>(OnRemLaunchSessionOpened);
        this.UnsubscribeFromEvent<RemLaunchNotSupportedEvent>(OnCapabilityChanged);
        this.UnsubscribeFromEvent<RemModuleActivatedEvent>(OnRemModuleActivated);
        this.UnsubscribeFromEvent<RemModuleConnectionLostEvent>(OnRemModuleConnectionLost);
        this.UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
        this.UnsubscribeFromEvent<RemLaunchErrorOccuredEvent>(this.RemLaunchErrorOccured);
        this.UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        this.UnsubscribeFromEvent<RemStoreDataCompletedEvent>(OneStoreDataCompleted);
        this.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        this.UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
    }

    private void ResolveModule()
    {
        // Marked before resolving so the command stays disabled during selection. The actual
        // launch waits for RemLaunchSessionOpenedEvent for this session.
        isOpeningInProgress = true;
        moduleResolver.Value.ResolveModuleName(fittingSupport.Value.Connection, "SetModuleId", "CancelAutoFitRemModuleSelection", this.IsStandalone);
        // A missing module and a module without a name are treated alike: both clear the opening
        // flag, and nothing opens.
        if (moduleResolver.Value.SelectedRemModule?.ModuleName != null)
        {
            this.OpenRemSession();
        }
        else
        {
            isOpeningInProgress = false;
        }

        // The name is reread from preferences after resolution so the label shown by Refresh
        // matches the stored choice.
        selectedModuleName = autoFitPreferenceManager.Value.GetModuleName();
        StartRemModule.Refresh();
    }

    private string ResolveLabel()
    {
        // For example, a null, empty or "VerifitLink" name gives the default text. Any other name
        // is inserted into the localized format string using the invariant culture.
        if (string.IsNullOrEmpty(selectedModuleName)
           || selectedModuleName == "VerifitLink")
        {
            return this.GetLocalizedString("String.RemLaunch.DefaultModule");
        }

        var moduleLauncherTemplate = this.GetLocalizedString("String.RemLaunch.Format(LaunchModuleLabel)");
        return string.Format(CultureInfo.InvariantCulture, moduleLauncherTemplate, selectedModuleName);
    }

    private void OnRemLaunchSessionOpened(RemLaunchSessionOpenedEvent e)
    {
        // Every handler with this check ignores events raised for other fitting sessions.
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            this.LaunchModule();
        }
    }

    /// <summary>
    /// Completes the store started in ConfirmClosing: the module counts as inactive only after its
    /// data has been stored.
    /// </summary>
    private void OneStoreDataCompleted(RemStoreDataCompletedEvent e)
    {
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            isModuleActive = false;
            StartRemModule.Refresh();
        }
    }

    private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
    {
        // Only a change of active program rechecks the microphone and telecoil-only flags, which
        // are read from the active program template and the master programs slot.
        if (e.FittingSessionId == this.ActiveFittingSessionId
            && e.IsActiveProgramChanged)
        {
            isMicrophoneMuted = tinnitusSupport.Value.IsMicrophoneMuted(fittingSupport.Value.SessionId, ProgramSlot.MasterPrograms);
            isTelecoilOnlyProgram = programInfoProvider.Value.IsCoilOnlyProgram(programManager.Value.GetActiveProgramTemplate(fittingSupport.Value.SessionId));
            StartRemModule.Refresh();
        }
    }

    private void OnRemModuleDisconnected(RemModuleDisconnectedEvent e)
    {
        // The disconnect, already-running, not-supported and error handlers each close the module
        // and reset both flags. The connection-lost handler resets only isModuleActive.
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            remSystemLauncher.Value.CloseRemModule(this.ActiveFittingSessionId);
            isModuleActive = false;
            isOpeningInProgress = false;
            StartRemModule.Refresh();
        }
    }

    private void OnRemModuleActivated(RemModuleActivatedEvent e)
    {
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            // Activation ends the opening phase and marks the module as running, which disables
            // the command until a closing event arrives.
            isModuleActive = true;
            isOpeningInProgress = false;
            StartRemModule.Refresh();
        }
    }

    private void OnRemModuleConnectionLost(RemModuleConnectionLostEvent e)
    {
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            remSystemLauncher.Value.CloseRemModule(this.ActiveFittingSessionId);
            isModuleActive = false;
            StartRemModule.Refresh();
        }
    }

    private void OnRemModuleAlreadyRunning(RemModuleAlreadyRunningEvent e)
    {
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            // The module is closed before the dialog is shown, and the flags are reset afterwards.
            remSystemLauncher.Value.CloseRemModule(this.ActiveFittingSessionId);
            this.ShowAlreadyRunningDialog();
            isModuleActive = false;
            isOpeningInProgress = false;
            StartRemModule.Refresh();
        }
    }

    private void OnCapabilityChanged(RemLaunchNotSupportedEvent e)
    {
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            remSystemLauncher.Value.CloseRemModule(this.ActiveFittingSessionId);
            this.ShowNotSupportedDialog();
            isModuleActive = false;
            isOpeningInProgress = false;
            StartRemModule.Refresh();
        }
    }

    private void RemLaunchErrorOccured(RemLaunchErrorOccuredEvent e)
    {
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            remSystemLauncher.Value.CloseRemModule(this.ActiveFittingSessionId);
            this.ShowErrorDialog();
            isModuleActive = false;
            isOpeningInProgress = false;
            StartRemModule.Refresh();
        }
    }

    private void OnPreferenceChanged(PreferenceChangedEvent e)
    {
        if (e.Path.Equals(preferencePathProvider.Value.SelectedModule))
        {
            selectedModuleName = autoFitPreferenceManager.Value.GetModuleName();
            StartRemModule.Refresh();
        }
    }

    private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
    {
        // Unlike most handlers, this one has no session filter. It takes the side state from the
        // event, then rechecks battery charging for the current session.
        hasConnectedInstruments = e.IsAnySideConnected();
        isBatteryNotCharging = !batteryManager.Value.IsBatteryCharging(fittingSupport.Value.SessionId).Any();
        StartRemModule.Refresh();
    }

    private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
    {
        // Compares against fittingSupport's SessionId rather than ActiveFittingSessionId, matching
        // the id the battery query uses.
        if (e.FittingSessionId.Equals(fittingSupport.Value.SessionId))
        {
            isBatteryNotCharging = !batteryManager.Value.IsBatteryCharging(fittingSupport.Value.SessionId).Any();
            StartRemModule.Refresh();
        }
    }

    private void OpenRemSession()
    {
        // Only requests the session; the module launch follows when RemLaunchSessionOpenedEvent
        // arrives.
        isOpeningInProgress = true;
        remSystemLauncher.Value.OpenRemSession(this.ActiveFittingSessionId);
    }

    private void LaunchModule()
    {
        // With no selected module, nothing is launched and isOpeningInProgress is left unchanged.
        if (moduleResolver.Value.SelectedRemModule != null)
        {
            remSystemLauncher.Value.LaunchRemModule(this.ActiveFittingSessionId, moduleResolver.Value.SelectedRemModule, this.IsStandalone);
        }
    }

    private bool CanExecuteLaunchModule()
    {
        // All seven conditions must hold. For example, with an instrument connected, a module list
        // present and no module open, a telecoil-only active program alone disables the command.
        return !isModuleActive && !isOpeningInProgress && hasAnyImc2Module && hasConnectedInstruments && !isMicrophoneMuted && !isTelecoilOnlyProgram && isBatteryNotCharging;
    }

    private bool IsLaunchModuleAvailable()
    {
        // True for null, empty and any name except "VerifitLink". For example, "VerifitLink" makes
        // the command unavailable, while ResolveLabel gives that name the default label.
        return String.IsNullOrEmpty(selectedModuleName) || selectedModuleName != "VerifitLink";
    }
}
