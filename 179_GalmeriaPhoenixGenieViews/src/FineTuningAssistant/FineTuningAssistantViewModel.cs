/*
 * Keeps a per-side flag of CROS reception for the fine tuning assistant view on top of the shared
 * base view model, and clears the graph highlight for one side. The flag is read once in
 * Initialize. It is then rebuilt when an instrument-settings requery or a CROS reception change
 * arrives for the active fitting session, and when connected sides change for any session. Every
 * refresh is skipped while IsClosing is true. The handlers are added in SubscribeToEvents and
 * removed in UnsubscribeFromEvents, and both run on the main thread.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    [Export(typeof(FineTuningAssistantViewModel), IsSingleton = false)]
    public class FineTuningAssistantViewModel : FineTuningAssistantViewModelBase, IIsClosingAware
    {
        /// <summary>
        /// Resolved on the first UpdateCrosState call, not in the constructor.
        /// </summary>
        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public FineTuningAssistantViewModel(FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory,
            IViewModelSupport viewModelSupport,
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ICROSSupport> crosSupport,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IFineTuningAssistantUsageLogging> usageLogger)
            : base(
                fineTuningAssistantSolutionFactory,
                viewModelSupport,
                fineTuningAssistantManager,
                selectionSupport,
                tinnitusSupport,
                trimmerManager,
                usageLogger)
        {
            this.crosSupport = crosSupport;
        }

        public override string HelpId => "Help.66_Fitting_FittingAssistant";
        /// <summary>
        /// Guard checked by all three refresh handlers; once true, they leave IsCrosEnabled
        /// unchanged.
        /// </summary>
        public override bool IsClosing { get; set; }
        public override string UndoCommandName => "MenuAndToolBar.Undo";

        /// <summary>
        /// Left and Right hold the reception result for each side; the whole object is replaced on
        /// each refresh rather than edited in place.
        /// </summary>
        public ObservableSideable<bool> IsCrosEnabled { get => GetBackingValue<ObservableSideable<bool>>(); set => SetBackingValue(value); }

        public override void Initialize()
        {
            base.Initialize();

            // Runs after base initialization, so the flag has a value before any event triggers a
            // refresh.
            UpdateCrosState();
        }

        /// <summary>
        /// Publishes a highlight event for the active session and the given side, with range data
        /// built from null instead of a range.
        /// </summary>
        public override void RemoveHighlightedAreaOnGraph(StrictSide side) =>
            base.PublishEvent(new HighlightedGraphCurveDataChangedEvent() { FittingSessionId = ActiveFittingSessionId, Side = side, Data = new FrequencyRangeData(null) });

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // The connected-sides handler has no session check, so a change in any session
            // triggers a refresh.
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);
            this.SubscribeToEvent<CrosReceptionChangedEvent>(OnCrosReceptionChangedEvent, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            // Mirrors the two subscriptions, so neither handler keeps refreshing after the view
            // unsubscribes.
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<CrosReceptionChangedEvent>(OnCrosReceptionChangedEvent);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // The base handler runs first and sees every event; only requeries for the active
            // session refresh the flag here.
            if (eventData.FittingSessionId == ActiveFittingSessionId && !IsClosing)
            {
                UpdateCrosState();
            }
        }

        private void OnCrosReceptionChangedEvent(CrosReceptionChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId && !IsClosing)
            {
                UpdateCrosState();
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent a)
        {
            if (!IsClosing)
            {
                UpdateCrosState();
            }
        }

        private void UpdateCrosState()
        {
            // Queries the active session twice, once for StrictSide.Left and once for
            // StrictSide.Right, and assigns both results through the backing-value setter
            // together.
            IsCrosEnabled = new ObservableSideable<bool> { Left = crosSupport.Value.GetCROSReception(ActiveFittingSessionId, StrictSide.Left), Right = crosSupport.Value.GetCROSReception(ActiveFittingSessionId, StrictSide.Right) };
        }
    }
}
