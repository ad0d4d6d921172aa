/*
 * Drives one toggle command that mutes or unmutes tinnitus for the current fitting session, plus
 * an IsEnabled flag for the view. UpdateMuteTinnitusCommand reads support, program state and mute
 * state into cached fields that the command's availability and can-execute callbacks consult. It
 * runs on Initialize, on settings requery, on program-state changes for this session and on
 * connected-side changes. Mute-status events set only the checked state and the description and
 * leave the cached flags untouched. The update dereferences MuteTinnitusCommand, so AddCommands
 * must have run first.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusMute;

/// <summary>
/// ViewModel for Mute Tinnitus
/// </summary>
[Export(typeof(TinnitusMuteViewModel), IsSingleton = false)]
public class TinnitusMuteViewModel : PhoenixViewModelBase
{

    #region Constructor

    [ImportingConstructor]
    public TinnitusMuteViewModel(Lazy<IKnowConnectedSides> connectSidesInfo,
        Lazy<BusinessLogic.TinnitusManager.ITinnitusManager> tinnitusManager,
        Lazy<ITinnitusSupport> tinnitusSupport, Lazy<IFittingSupport> fittingSupport, IViewModelSupport viewModelSupport)
        : base(viewModelSupport)
    {
        this.connectSidesInfo = connectSidesInfo;
        this.tinnitusManager = tinnitusManager;
        this.tinnitusSupport = tinnitusSupport;
        this.fittingSupport = fittingSupport;
    }

    #endregion Constructor

    #region Fields

    private readonly Lazy<BusinessLogic.TinnitusManager.ITinnitusManager> tinnitusManager;
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    private readonly Lazy<IKnowConnectedSides> connectSidesInfo;
    private readonly Lazy<IFittingSupport> fittingSupport;

    /// <summary>
    /// Both flags are cached by UpdateMuteTinnitusCommand, and the command callbacks read them
    /// instead of querying the support service, so they stay stale until the next update.
    /// </summary>
    private bool isTinnitusSupported;
    private bool isTinnitusActiveInProgram;
    #endregion Fields

    #region Properties

    /// <summary>
    /// Command that mute / unmute tinnitus when executed
    /// </summary>
    public UICommand MuteTinnitusCommand { get; private set; }

    /// <summary>
    /// If TRUE, the view is enabled. If false, tinnitus is not supported and the view should be disabled.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return GetBackingValue<bool>();
        }
        protected set
        {
            SetBackingValue(value);
        }
    }
    #endregion Properties

    #region Public methods

    public override void Initialize()
    {
        base.Initialize();

        // Sets the initial checked state, description and IsEnabled from the current device state.
        UpdateMuteTinnitusCommand();
    }

    #endregion Public methods
    #region Protected methods

    protected override void AddCommands()
    {
        base.AddCommands();

        // Execute toggles the mute state, CanMuteTinnitus gates execution and
        // IsMuteTinnitusAvailable gates availability; both predicates use the cached flags.
        MuteTinnitusCommand = new UICommand(
            MuteTinnitus,
            CanMuteTinnitus,
            IsMuteTinnitusAvailable)
        {
            Id = "MuteTinnitus"
        };
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();

        SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        SubscribeToEvent<TinnitusMuteStatusChangedEvent>(OnTinnitusMuteStatusChangedEvent);
    }

    protected override void UnsubscribeFromEvents()
    {
        // Removes the same three handlers that SubscribeToEvents adds, and the base cleanup runs
        // last, the reverse of the subscribe order.
        UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        UnsubscribeFromEvent<TinnitusMuteStatusChangedEvent>(OnTinnitusMuteStatusChangedEvent);

        base.UnsubscribeFromEvents();
    }

    protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
    {
        base.OnInstrumentSettingsRequerySuggested(eventData);
        UpdateMuteTinnitusCommand();
    }

    protected virtual void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent eventData)
    {
        // Program changes from other fitting sessions are ignored.
        if (eventData.FittingSessionId == fittingSupport.Value.SessionId)
        {
            UpdateMuteTinnitusCommand();
        }
    }

    private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
    {
        // No session check is applied here, unlike the program and mute-status handlers.
        UpdateMuteTinnitusCommand();
    }

    private void OnTinnitusMuteStatusChangedEvent(TinnitusMuteStatusChangedEvent e)
    {
        if (e.FittingSessionId == fittingSupport.Value.SessionId)
        {
            // Checked means the sound is playing, so Muted true gives IsChecked false. Unlike
            // UpdateMuteTinnitusCommand, this does not look at whether tinnitus is on in the
            // program.
            MuteTinnitusCommand.IsChecked = !e.Muted;
            UpdateTinnitusDescription(e.Muted);
        }
    }

    #endregion Protected methods

    #region Private methods

    private bool IsMuteTinnitusAvailable()
    {
        return isTinnitusSupported;
    }

    private bool CanMuteTinnitus()
    {
        // Execution needs all three conditions: tinnitus support, at least one connected side, and
        // tinnitus on in the program.
        return isTinnitusSupported && connectSidesInfo.IsAnySideConnected() && isTinnitusActiveInProgram;
    }

    private void MuteTinnitus()
    {
        // The current state is read fresh from the manager rather than from IsChecked, and its
        // inverse is written. For example, muted true leads to SetTinnitusMutedState(false) and
        // the description suffix "Mute".
        var isTinnitusMuted = tinnitusManager.Value.IsTinnitusMuted(fittingSupport.Value.SessionId);

        tinnitusManager.Value.SetTinnitusMutedState(fittingSupport.Value.SessionId, !isTinnitusMuted);

        UpdateTinnitusDescription(!isTinnitusMuted);
    }

    private void UpdateTinnitusDescription(bool isMuted)
    {
        // The key names the next action: when muted it offers "Unmute", otherwise "Mute".
        MuteTinnitusCommand.DescriptionKey = "String.BasicFitting.Options.MuteTinnitus.Description." + (isMuted ? "Unmute" : "Mute");
        RefreshMuteTinnitusCommand();
    }

    [LanguageChangeAware]
    private void RefreshMuteTinnitusCommand()
    {
        MuteTinnitusCommand.Refresh();
    }

    private void UpdateMuteTinnitusCommand()
    {
        isTinnitusSupported = tinnitusSupport.Value.IsTinnitusSupported(fittingSupport.Value.SessionId);
        // The program check always uses ProgramSlot.Two, whichever program is active.
        isTinnitusActiveInProgram = tinnitusSupport.Value.IsTinnitusOn(fittingSupport.Value.SessionId, BusinessLogic.ProgramSlot.Two);

        var isTinnitusMuted = tinnitusManager.Value.IsTinnitusMuted(fittingSupport.Value.SessionId);

        // Checked only when tinnitus is on and not muted. Tinnitus on but muted gives false, and
        // tinnitus off but unmuted also gives false.
        MuteTinnitusCommand.IsChecked = isTinnitusActiveInProgram && !isTinnitusMuted;

        UpdateTinnitusDescription(isTinnitusMuted);

        // Enablement follows support alone; connection and program state affect only
        // CanMuteTinnitus.
        IsEnabled = isTinnitusSupported;
    }

    #endregion Private methods
}
