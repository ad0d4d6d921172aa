/*
 * Backs a dialog where acoustics are checked in a temporary session before being applied.
 * SetupAcousticsData runs at Initialize and again when a side gains a connection or an instrument
 * reaches the Used status. Each time, it replaces the temporary session, reloads
 * SelectableAcousticsData and rebuilds the per-side display data. Ok copies acoustics that differ
 * from their initial values into the active fitting session, marks them verified and closes the
 * dialog with a true result. The temporary session is closed when the dialog is cleaned up.
 */
namespace Galmeria.Phoenix.GenieViews.VerifyAcoustics;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Acoustics;
using Galmeria.Phoenix.GenieViews.AcousticsPreview;
using Galmeria.Phoenix.GenieViews.CrossCutting.TemporarySession;
using Galmeria.Phoenix.GenieViews.Shared.AcousticsPreview;
using Galmeria.Phoenix.GenieViews.SelectableAcoustics;

[Export(typeof(VerifyAcousticsViewModel), IsSingleton=false)]
public class VerifyAcousticsViewModel : PhoenixViewModelBase
{
    private readonly Lazy<IAcousticsManager> acousticsManager;
    private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private UICommand okCommand;
    /// <summary>
    /// Holds the session currently backing SelectableAcousticsData; it is replaced on each rebuild
    /// and closed after the dialog closes.
    /// </summary>
    private TemporarySessionId? temporarySession;
    [ImportingConstructor]
    public VerifyAcousticsViewModel(Lazy<IAcousticsManager> acousticsManager, Lazy<ITemporarySessionManager> temporarySessionManager, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, SelectableAcousticsData.Factory selectableAcousticsDataFactory)
        : base(viewModelSupport)
    {
        this.acousticsManager = acousticsManager;
        this.temporarySessionManager = temporarySessionManager;
        this.selectionSupport = selectionSupport;
        SelectableAcousticsData = selectableAcousticsDataFactory();
    }

    public SelectableAcousticsData SelectableAcousticsData { get; }

    /// <summary>
    /// Filled only when the in-situ audiometry toggle is off; otherwise it stays an empty Sideable.
    /// </summary>
    public Sideable<string[]?>? SelectedAcoustics { get; private set; }

    /// <summary>
    /// Filled only when the toggle is on, and then with entries for both sides.
    /// </summary>
    public Sideable<AcousticsPreviewData[]?>? AcousticsPreview { get; private set; }

    public override void Initialize()
    {
        base.Initialize();
        SetupAcousticsData();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        SelectableAcousticsData.SubscribeToEvents();
        SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
        SubscribeToEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChangedEvent);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        SelectableAcousticsData.UnsubscribeFromEvents();
        UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
        UnsubscribeFromEvent<ConnectionStatusChangedEvent>(OnConnectionStatusChangedEvent);
    }

    protected override void AddCommands()
    {
        base.AddCommands();
        // Ok is the preferred command only when the in-situ audiometry toggle is on.
        okCommand = new UICommand(ExecuteOk, CanExecuteOk) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label", IsPreferred = IsFeatureEnabled(FeatureName.InSituAudiometry) };
        Commands.Add(okCommand);
    }

    public override void CleanupAfterClosing()
    {
        base.CleanupAfterClosing();

        temporarySessionManager.Value.CloseTemporarySession(temporarySession!);
    }

    private bool CanExecuteOk()
    {
        return true;
    }

    private void ExecuteOk()
    {
        // Applied before the acoustics are marked verified, so the flag is set on a session that
        // already holds the new options.
        ApplyAcousticsToRealSession();

        acousticsManager.Value.SetAcousticsVerified(ActiveFittingSessionId, true);
        DialogResult = true;
    }

    private void ApplyAcousticsToRealSession()
    {
        var newAcousticOptions = new Sideable<AcousticsConfiguration>();
        // The null-forgiving accesses below assume every available side has both current and
        // initial acoustics loaded.
        foreach (var connectedSide in selectionSupport.Value.AvailableSides)
        {
            // Only sides whose chosen acoustics differ from those loaded at setup are written;
            // unchanged sides are left out of the Sideable.
            if (AcousticsChangeHelper.AreAcousticsDifferent(SelectableAcousticsData.CurrentAcoustics.Value(connectedSide).Acoustics!.Acoustics!, SelectableAcousticsData.InitialAcoustics.Value(connectedSide).Acoustics!.Acoustics!))
            {
                newAcousticOptions.Assign(connectedSide, new AcousticsConfiguration { Acoustics = SelectableAcousticsData.CurrentAcoustics.Value(connectedSide).Acoustics!.Acoustics! });
            }
        }
        // Called even when no side changed, in which case the Sideable is empty.
        acousticsManager.Value.SetAcousticOptions(ActiveFittingSessionId, newAcousticOptions);

    }

    private void OnConnectedSidesChangedEvent(ConnectedSidesChangedEvent e)
    {
        // Data is rebuilt only when a connection is gained; losing a side does not reset it.
        if (e.GainedConnection())
        {
            SetupAcousticsData();
        }
    }

    private void OnConnectionStatusChangedEvent(ConnectionStatusChangedEvent e)
    {
        if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Used))
        {
            SetupAcousticsData();
        }
    }

    private void SetupAcousticsData()
    {
        // Closing the previous session first keeps one temporary session open per view model.
        if (temporarySession != null)
        {
            temporarySessionManager.Value.CloseTemporarySession(temporarySession);
        }

        var isFeatureEnabled = IsFeatureEnabled(FeatureName.InSituAudiometry);
        temporarySession = temporarySessionManager.Value.StartTemporarySession(GenieTemporarySessionOwner.VerifyAcoustics, false);
        SelectableAcousticsData.InitializeAcoustics(temporarySession.SessionId, null, isFeatureEnabled);
        // Both collections are replaced rather than cleared; their change is raised once they are
        // filled, so views bound to the properties see the fresh objects.
        SelectedAcoustics = new();
        AcousticsPreview = new();
        if (isFeatureEnabled)
        {
            foreach (var side in new[] { StrictSide.Right, StrictSide.Left })
            {
                // Sides missing from the current acoustics get an empty array rather than no
                // entry, so both sides have a value whenever the toggle is on.
                var previewData = SelectableAcousticsData.CurrentAcoustics.StrictSides().Contains(side) ? AcousticsPreviewHelper.PrepareAcousticsPreviewData(SelectableAcousticsData.CurrentAcoustics.Value(side), resourceString => resourceString) : Array.Empty<AcousticsPreviewData>();
                AcousticsPreview.Assign(side, previewData);
            }
        }
        else
        {
            foreach (var side in SelectableAcousticsData.CurrentAcoustics.StrictSides())
            {
                // The identity resolver passes keys such as String. followed by the option value
                // unchanged to GetString.
                SelectedAcoustics.Assign(side, AcousticsPreviewHelper.PrepareSelectedAcousticOptions(SelectableAcousticsData.CurrentAcoustics.Value(side), resourceString => resourceString));
            }
        }

        RaisePropertyChanged(nameof(SelectedAcoustics));
        RaisePropertyChanged(nameof(AcousticsPreview));
    }
}
