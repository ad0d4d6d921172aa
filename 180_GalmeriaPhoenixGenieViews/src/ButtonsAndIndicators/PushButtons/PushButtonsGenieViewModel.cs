/*
 * Drives the push-button screen, which switches between a Standard and a Phone use case, each with
 * its own button command groups, overview panels and trimmer names. Initialize creates the
 * volume-control range, step-size and persistent-switch helpers, fills the Standard commands and
 * overviews, initializes them all, refreshes from the current fitting session and, if a fixed tab
 * is set, selects it. A change of use case from the context selector clears and rebuilds the
 * button groups and overviews for the new case. Trimmer changes in the current session trigger a
 * refresh, while a change of connected sides tears everything down and runs Initialize again.
 * SubscribeToEvents and UnsubscribeFromEvents dereference the three helpers, so Initialize must
 * have created them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;

[Export(typeof(PushButtonsGenieViewModel), IsSingleton = false)]
public class PushButtonsGenieViewModel : PushButtonsViewModelBase, IActiveAware
{
    private readonly Lazy<ILocalControlsSupport> localControlsSupport;
    private readonly VolumeControlRange.Factory volumeControlRangeFactory;
    private readonly ShutdownCommands.Factory shutdownCommandsFactory;
    private readonly VolumeControlStepSize.Factory volumeControlStepSizeFactory;
    private readonly PersistentVolumeControlSwitch.Factory persistentVolumeControlSwitchFactory;
    /// <summary>
    /// Each factory returns a new command or overview object per call; UpdateButtonControlsAndView
    /// calls them again on every switch of use case, so fresh instances replace the cleared ones.
    /// </summary>
    protected readonly ProgramSwitchGenieCommands.Factory ProgramSwitchCommandsFactory;
    protected readonly CallControlCommands.Factory CallControlCommandsFactory;
    protected readonly TapCallControlCommands.Factory TapCallControlCommandsFactory;
    protected readonly VolumeControlGenieCommands.Factory VolumeControlCommandsFactory;
    protected readonly MuteGenieCommands.Factory MuteCommandsFactory;
    protected readonly ProgramSwitchGenieOverview.Factory ProgramSwitchOverviewFactory;
    protected readonly VolumeControlGenieOverview.Factory VolumeControlOverviewFactory;
    protected readonly MuteGenieOverview.Factory MuteOverviewFactory;
    protected readonly AnswerCallControlOverview.Factory AnswerCallControlOverviewFactory;
    protected readonly RejectCallControlOverview.Factory RejectCallControlOverviewFactory;
    protected readonly EndCallControlOverview.Factory EndCallControlOverviewFactory;

    /// <summary>
    /// Null until Initialize runs, so reading PersistentVCSwitch before then dereferences null.
    /// </summary>
    public PersistentVolumeControlSwitch PersistentVolumeControlSwitch { get; private set; }

    public UICommand PersistentVCSwitch => PersistentVolumeControlSwitch.ToggleCommand;

    public VolumeControlRange VolumeControlRange { get; private set; }

    public override string TabLabel => GetTabLabel();

    /// <summary>
    /// When set, SelectTabUseCase selects this tab during Initialize, GetTabLabel shows that tab's
    /// label, and becoming active does not restore the default selection.
    /// </summary>
    public PushButtonUseCase? FixedTabSelectionForViewModel { get; set; }

    /// <summary>
    /// Recomputed by UpdateShowVolumeControlRange: true only when the range is available and the
    /// context is not Phone.
    /// </summary>
    public bool ShowVolumeControlRange
    {
        get => GetBackingValue<bool>(nameof(ShowVolumeControlRange));
        set => SetBackingValue(value, nameof(ShowVolumeControlRange));
    }

    public VolumeControlStepSize VolumeControlStepSize { get; private set; }

    /// <summary>
    /// Starts with an empty delegate, so OnIsActiveChanged can raise it without a null check even
    /// when nothing is subscribed.
    /// </summary>
    public event EventHandler IsActiveChanged = delegate { };

    [ImportingConstructor]
    public PushButtonsGenieViewModel(
        IViewModelSupport viewModelSupport,
        Lazy<ITrimmerManager> trimmerManager,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ICROSSupport> crosSupport,
        Lazy<ILocalControlsSupport> localControlsSupport,
        VolumeControlRange.Factory volumeControlRangeFactory,
        VolumeControlStepSize.Factory volumeControlStepSizeFactory,
        PersistentVolumeControlSwitch.Factory persistentVolumeControlSwitchFactory,
        ProgramSwitchGenieCommands.Factory programSwitchCommandsFactory,
        VolumeControlGenieCommands.Factory volumeControlCommandsFactory,
        ShutdownCommands.Factory shutdownCommandsFactory,
        MuteGenieCommands.Factory muteCommandsFactory,
        CallControlCommands.Factory callControlCommandsFactory,
        TapCallControlCommands.Factory tapCallControlCommandsFactory,
        ProgramSwitchGenieOverview.Factory programSwitchOverviewFactory,
        VolumeControlGenieOverview.Factory volumeControlOverviewFactory,
        MuteGenieOverview.Factory muteOverviewFactory,
        AnswerCallControlOverview.Factory answerCallControlOverviewFactory,
        RejectCallControlOverview.Factory rejectCallControlOverviewFactory,
        EndCallControlOverview.Factory endCallControlOverviewFactory)
        : base(viewModelSupport, trimmerManager, fittingSupport, selectionSupport, crosSupport)
    {
        this.localControlsSupport = localControlsSupport;
        this.volumeControlRangeFactory = volumeControlRangeFactory;
        this.volumeControlStepSizeFactory = volumeControlStepSizeFactory;
        this.persistentVolumeControlSwitchFactory = persistentVolumeControlSwitchFactory;
        ProgramSwitchCommandsFactory = programSwitchCommandsFactory;
        VolumeControlCommandsFactory = volumeControlCommandsFactory;
        this.shutdownCommandsFactory = shutdownCommandsFactory;
        MuteCommandsFactory = muteCommandsFactory;
        CallControlCommandsFactory = callControlCommandsFactory;
        TapCallControlCommandsFactory = tapCallControlCommandsFactory;
        ProgramSwitchOverviewFactory = programSwitchOverviewFactory;
        VolumeControlOverviewFactory = volumeControlOverviewFactory;
        MuteOverviewFactory = muteOverviewFactory;
        AnswerCallControlOverviewFactory = answerCallControlOverviewFactory;
        RejectCallControlOverviewFactory = rejectCallControlOverviewFactory;
        EndCallControlOverviewFactory = endCallControlOverviewFactory;
    }

    /// <summary>
    /// Phone context yields the two call-control trimmers; every other context yields the six
    /// program, volume, mute and direction trimmers.
    /// </summary>
    protected override IEnumerable<string> SwitchUnitTrimmerNames
    {
        get
        {
            if (PushButtonContext == PushButtonUseCase.Phone)
            {
                return new[] { "CallControlOnOff", "TapCallControlOnOff" };
            }
            return new[]
            {
                "ProgramChangeOnOff", "VolumeControlOnOff", "MuteOnOff", "ControlDirectionOnOff",
                "TinnitusVolumeControlOnOff", "TinnitusControlDirectionOnOff"
            };
        }
    }

    /// <summary>
    /// Phone context has no binaural trimmers; other contexts use four.
    /// </summary>
    protected override IEnumerable<string> BinauralUnitTrimmerNames
    {
        get
        {
            if (PushButtonContext == PushButtonUseCase.Phone)
            {
                return Array.Empty<string>();
            }
            return new[]
            {
                "BinauralProgramChangeOnOff", "BinauralVolumeControlOnOff", "BinauralMuteOnOff",
                "BinauralTinnitusVolumeControlOnOff"
            };
        }
    }

    public bool IsActive
    {
        get => GetBackingValue<bool>(nameof(IsActive));
        set
        {
            // Skipping an unchanged value keeps OnIsActiveChanged from restoring the default tab
            // or raising the event for a no-op assignment.
            if (IsActive == value)
            {
                return;
            }
            SetBackingValue(value, nameof(IsActive));
            OnIsActiveChanged();
        }
    }

    public override void Initialize()
    {
        // The ?? keeps existing helpers when Reinitialize calls Initialize again, so the same
        // instances are reused and only initialized anew.
        VolumeControlRange = VolumeControlRange ?? volumeControlRangeFactory();
        VolumeControlStepSize = VolumeControlStepSize ?? volumeControlStepSizeFactory();
        PersistentVolumeControlSwitch = PersistentVolumeControlSwitch ?? persistentVolumeControlSwitchFactory(false);
        // Reinitialize clears ButtonsOverviews before calling Initialize, so these three additions
        // do not pile up across reinitializations.
        ButtonsOverviews.Add(ProgramSwitchOverviewFactory());
        ButtonsOverviews.Add(VolumeControlOverviewFactory());
        ButtonsOverviews.Add(MuteOverviewFactory());
        base.Initialize();
        // Each entry is a group of commands for one button, and every command in every group is
        // initialized.
        foreach (var buttonCommands in ButtonsControls)
        {
            buttonCommands.ForEach(bc => bc.Initialize());
        }
        foreach (var overview in ButtonsOverviews)
        {
            overview.Initialize(null);
        }
        VolumeControlRange.Initialize();
        VolumeControlStepSize.Initialize();
        UpdateShowVolumeControlRange();
        PersistentVolumeControlSwitch.Initialize();
        Update(FittingSupport.Value.SessionId);
        // Runs last, so a fixed tab switch rebuilds from controls and helpers that are already
        // initialized.
        SelectTabUseCase();
    }

    /// <summary>
    /// InitializeUseCaseCommands must create the context selector here, because SelectTabUseCase,
    /// GetTabLabel and OnInstrumentSettingsRequerySuggested read ChangePushButtonUseCaseCommand;
    /// the Standard command groups are the default set.
    /// </summary>
    protected override void AddCommands()
    {
        base.AddCommands();
        InitializeUseCaseCommands();
        AddButtonsCommand(ProgramSwitchCommandsFactory());
        AddButtonsCommand(VolumeControlCommandsFactory());
        AddButtonsCommand(MuteCommandsFactory());
        AddButtonsCommand(shutdownCommandsFactory());
    }

    private void SelectTabUseCase()
    {
        // Without a fixed tab the predicate is false for every subcommand, so nothing runs; with
        // Phone fixed, the subcommand with Id "Phone" is executed. SingleOrDefault throws if two
        // subcommands share that Id.
        ChangePushButtonUseCaseCommand.Subcommands
            .SingleOrDefault(c => FixedTabSelectionForViewModel.HasValue && c.Id == TabNameToString(FixedTabSelectionForViewModel.Value))
            ?.Execute(null);
    }

    private void InitializeUseCaseCommands()
    {
        // The selector's offer depends on the "IsCallControlSupported" condition, and its
        // StateChanged callback routes every selection to OnPushButtonUseCaseChanged.
        ChangePushButtonUseCaseCommand = new PushButtonContextSelector(EvaluateCondition("IsCallControlSupported"))
        {
            StateChanged = OnPushButtonUseCaseChanged
        };
    }

    private void UpdateShowVolumeControlRange()
    {
        ShowVolumeControlRange = VolumeControlRange.IsAvailable && PushButtonContext != PushButtonUseCase.Phone;
    }

    private void UpdateButtonControlsAndView(PushButtonUseCase useCase)
    {
        // Both lists are emptied first; a use case other than Standard or Phone leaves them empty.
        ButtonsControls.Clear();
        ButtonsOverviews.Clear();
        if (useCase == PushButtonUseCase.Standard)
        {
            AddButtonsCommand(ProgramSwitchCommandsFactory());
            AddButtonsCommand(VolumeControlCommandsFactory());
            AddButtonsCommand(MuteCommandsFactory());
            AddButtonsCommand(shutdownCommandsFactory());
            ButtonsOverviews.Add(ProgramSwitchOverviewFactory());
            ButtonsOverviews.Add(VolumeControlOverviewFactory());
            ButtonsOverviews.Add(MuteOverviewFactory());
        }
        else if (useCase == PushButtonUseCase.Phone)
        {
            // Call control and tap call control are added in one call, forming a single button
            // group.
            AddButtonsCommand(CallControlCommandsFactory(), TapCallControlCommandsFactory());
            ButtonsOverviews.Add(AnswerCallControlOverviewFactory());
            ButtonsOverviews.Add(RejectCallControlOverviewFactory());
            ButtonsOverviews.Add(EndCallControlOverviewFactory());
        }
        foreach (var buttonCommands in ButtonsControls)
        {
            buttonCommands.ForEach(bc => bc.Initialize());
        }
        foreach (var overview in ButtonsOverviews)
        {
            overview.Initialize(null);
        }
        // Recomputed here because switching to or from Phone changes whether the range is shown.
        UpdateShowVolumeControlRange();
    }

    public override string HelpId => "Help.62_EndFitting_ButtonsIndicators_Pushbutton";

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // Handlers run on the publisher's thread.
        SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.PublisherThread);
        SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.PublisherThread);
        VolumeControlRange.SubscribeToEvents();
        VolumeControlStepSize.SubscribeToEvents();
        PersistentVolumeControlSwitch.SubscribeToEvents();
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
        UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        VolumeControlRange.UnsubscribeFromEvents();
        VolumeControlStepSize.UnsubscribeFromEvents();
        PersistentVolumeControlSwitch.UnsubscribeFromEvents();
    }

    protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
    {
        base.OnInstrumentSettingsRequerySuggested(eventData);
        // Only requery events for the current fitting session refresh the helpers, the data and
        // the selector's available commands, since call-control support may have changed.
        if (FittingSupport.Value.SessionId == eventData.FittingSessionId)
        {
            VolumeControlRange.Initialize();
            VolumeControlStepSize.Initialize();
            PersistentVolumeControlSwitch.Initialize();
            Update(eventData.FittingSessionId);
            ((PushButtonContextSelector)ChangePushButtonUseCaseCommand).UpdateAvailableCommands(EvaluateCondition("IsCallControlSupported"));
        }
    }

    /// <summary>
    /// Unsubscribes first so no handler runs mid-rebuild, then drops commands and conditions and
    /// clears both lists so Initialize starts from an empty state.
    /// </summary>
    private void Reinitialize()
    {
        UnsubscribeFromEvents();
        CleanupCommands();
        UnregisterAllCommands();
        UnregisterAllConditions();
        ButtonsControls.Clear();
        ButtonsOverviews.Clear();
        Initialize();
        // Initialize always adds the Standard overviews, so without fixed tabs the controls are
        // rebuilt for the current context (for example Phone) and refreshed once more.
        if (!IsFeatureEnabled(FeatureName.FixedPushButtonTabs))
        {
            UpdateButtonControlsAndView(PushButtonContext);
            Update(FittingSupport.Value.SessionId);
        }
    }

    private void OnTrimmerChanged(TrimmerChangedEvent e)
    {
        string sessionId = FittingSupport.Value.SessionId;
        // Refreshes only when the event is for the current session and touches trimmers this view
        // tracks.
        if (e.FittingSessionId == sessionId && AreTrimmersAffected(e.TrimmerPath))
        {
            Update(sessionId);
        }
    }

    private void OnConnectedSidesChanged(ConnectedSidesChangedEvent obj)
    {
        // Any change of connected sides triggers a full teardown and rebuild.
        Reinitialize();
    }

    private void OnIsActiveChanged()
    {
        // Becoming active without a fixed tab resets the selector to its default tab; deactivation
        // leaves the selection alone.
        if (IsActive && !FixedTabSelectionForViewModel.HasValue)
        {
            ((PushButtonContextSelector)ChangePushButtonUseCaseCommand).RestoreToDefaultSelection();
        }
        // Raised on both activation and deactivation.
        IsActiveChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Maps a use case to the subcommand Id used for lookups; any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static string TabNameToString(PushButtonUseCase pushButtonUseCase)
    {
        switch (pushButtonUseCase)
        {
            case PushButtonUseCase.Standard:
                return "Standard";
            case PushButtonUseCase.Phone:
                return "Phone";
            default:
                throw new ArgumentOutOfRangeException(nameof(pushButtonUseCase), pushButtonUseCase, null);
        }
    }

    private string GetTabLabel()
    {
        // With a fixed tab the label comes from the matching subcommand, or null if none matches.
        if (FixedTabSelectionForViewModel.HasValue)
        {
            return ChangePushButtonUseCaseCommand.Subcommands
                .SingleOrDefault(c => c.Id == TabNameToString(FixedTabSelectionForViewModel.Value))
                ?.Label;
        }
        // Otherwise the label resource depends on whether tap call control is available in the
        // active session.
        if (!localControlsSupport.Value.HasTapCallControlAvailable(ActiveFittingSessionId, null))
        {
            return StringResolver.Value.GetString("String.PushButtons.Tab.WithoutTaps.Label");
        }
        return StringResolver.Value.GetString("String.PushButtons.Tab.Label");
    }

    private void OnPushButtonUseCaseChanged(PushButtonUseCase newUseCase)
    {
        // Stored before the rebuild because UpdateShowVolumeControlRange and both trimmer-name
        // lists read PushButtonContext.
        PushButtonContext = newUseCase;
        UpdateButtonControlsAndView(newUseCase);
        Update(FittingSupport.Value.SessionId);
    }
}
