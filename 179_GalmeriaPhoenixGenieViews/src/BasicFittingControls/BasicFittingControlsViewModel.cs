/*
 * Builds the basic fitting controls view model from four data objects (manual adaptation manager,
 * per-ear shadow program attenuation, MT balance and side coupling) and runs their lifecycle
 * together. The constructor creates all of them except side coupling, which Initialize creates
 * after the adaptation manager is initialized. Subscription, unsubscription, instrument settings
 * requery and program manager state changes fan out to the children. Requery and state changes act
 * only when the event's fitting session is the active one. Because SideCoupling stays null until
 * Initialize, the handlers, cleanup and the adaptation manager's callback all rely on Initialize
 * having run first.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
// using Syrora.MpConfig.Contracts.Internal;

namespace Galmeria.Phoenix.GenieViews.BasicFittingControls;

[Export(typeof(BasicFittingControlsViewModel))]
public class BasicFittingControlsViewModel : PhoenixViewModelBase
{
    private readonly AdaptationManagerData adaptationManagerData;
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private readonly SideCouplingData.Factory sideCouplingDataFactory;

    public bool ShowManualAdaptationManager { get; set ; } = true;

    public AdaptationManagerData ManualAdaptationManager => adaptationManagerData;

    public ObservableSideable<ShadowProgramAttenuationData> ShadowProgramAttenuation { get; }

    public MTBalanceData MTBalance { get; }

    public SideCouplingData SideCoupling { get; private set; }

    [ImportingConstructor]
    public BasicFittingControlsViewModel(
                                         IViewModelSupport viewModelSupport,
                                         Lazy<ISelectionSupport> selectionSupport,
                                         ShadowProgramAttenuationData.Factory shadowProgramAttenuationDataFactory,
                                         AdaptationManagerData.Factory adaptationManagerDataFactory,
                                         SideCouplingData.Factory sideCouplingDataFactory,
                                         MTBalanceData.Factory mtBalanceDataFactory)
        : base(viewModelSupport)
    {
        this.selectionSupport = selectionSupport;
        this.sideCouplingDataFactory = sideCouplingDataFactory;

        // The lambda reads SideCoupling when it is invoked, not now; SideCoupling is null until
        // Initialize, so invoking it earlier would throw NullReferenceException.
        adaptationManagerData = adaptationManagerDataFactory(() => SideCoupling.IsSideCouplingOn);
        MTBalance = mtBalanceDataFactory();

        // Creates one instance per ear through the factory, so each evaluates shadow availability
        // for its own side.
        ShadowProgramAttenuation = new ObservableSideable<ShadowProgramAttenuationData>(
                                                                                        shadowProgramAttenuationDataFactory(StrictSide.Left),
                                                                                        shadowProgramAttenuationDataFactory(StrictSide.Right));
    }

    public override void Initialize()
    {
        base.Initialize();

        // Passes the flag's current value, so the flag must be set before Initialize for this call
        // to see it.
        adaptationManagerData.Initialize(ShowManualAdaptationManager);

        MTBalance.Initialize();

        // IsSideCouplingAvailable is passed as a method group, so the side coupling data can ask
        // for availability again later rather than receiving one fixed value.
        SideCoupling = sideCouplingDataFactory(IsSideCouplingAvailable);
        SideCoupling.Initialize();

        ShadowProgramAttenuation.ForEach(c => c.Initialize());
    }

    private bool IsSideCouplingAvailable()
    {
        // True only for a binaural selection where both sides' adaptation manager data is
        // non-null, enabled and available; for example, binaural with the right side disabled
        // gives false.
        if (selectionSupport.Value.IsBinaural)
        {
            if (IsAdaptationManagerEnabled(adaptationManagerData.Left) && IsAdaptationManagerEnabled(adaptationManagerData.Right))
            {
                return true;
            }
        }
        return false;
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();

        this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.Synchronous);

        ManualAdaptationManager.SubscribeToEvents();
        ShadowProgramAttenuation.ForEach(c => c.SubscribeToEvents());
        MTBalance.SubscribeToEvents();
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();

        this.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);

        ManualAdaptationManager.UnsubscribeFromEvents();
        ShadowProgramAttenuation.ForEach(c => c.UnsubscribeFromEvents());
        MTBalance.UnsubscribeFromEvents();
    }

    protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent? eventData)
    {
        // Rejects null before the base call, so neither the base nor the children see a null
        // event.
        if (eventData == null)
        {
            throw new ArgumentNullException(nameof(eventData), "Event data should not be null");
        }

        base.OnInstrumentSettingsRequerySuggested(eventData);

        if (eventData.FittingSessionId == ActiveFittingSessionId)
        {
            ManualAdaptationManager.OnInstrumentSettingsRequerySuggested();

            // Requery re-runs Initialize on attenuation and MT balance, while side coupling only
            // refreshes its state; requeries for other sessions are ignored.
            ShadowProgramAttenuation.ForEach(c => c.Initialize());
            MTBalance.Initialize();
            SideCoupling.RefreshState();
        }
    }

    private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
    {
        if (e.FittingSessionId == ActiveFittingSessionId)
        {
            // Availability is updated before side coupling refreshes, since side coupling
            // availability depends on the adaptation manager's per-side state.
            adaptationManagerData.UpdateAvailability();
            SideCoupling.RefreshState();
        }
    }

    public override void CleanupAfterClosing()
    {
        // Relies on Initialize having assigned SideCoupling; it is uninitialized before base
        // cleanup runs.
        SideCoupling.Uninitialize();
        base.CleanupAfterClosing();
    }

    /// <summary>
    /// Null-tolerant, so a missing side counts as not enabled.
    /// </summary>
    private bool IsAdaptationManagerEnabled(AdaptationManagerSideData sideData) => sideData != null && sideData.IsEnabled && sideData.IsAvailable;
}
