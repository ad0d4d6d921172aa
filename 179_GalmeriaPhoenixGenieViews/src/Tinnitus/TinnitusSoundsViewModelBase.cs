/*
 * Derives two permissions, CanModifySettings and CanModifySignalLevel, for abstract tinnitus-sound
 * views from three cached flags: tinnitus on, tinnitus muted, and whether the current noise type
 * is one the subclass supports. Initialize builds the noise-type collection and the per-side
 * signal levels, then calls UpdateState, which queries the managers and recomputes both
 * permissions. Program-state and requery events repeat that full refresh for the active fitting
 * session. Trimmer, mute and connected-side events update only some cached flags and then
 * recompute the permissions without a full trimmer query. Subclasses supply the noise-type
 * collection and the list of supported noise-type values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
// using Galmeria.Phoenix.DataContracts;
using Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    /// <summary>
    /// Class that implements the logic for tinnitus sounds
    /// </summary>
    public abstract class TinnitusSoundsViewModelBase
        : PhoenixViewModelBase
    {
        /// <summary>
        /// Cached state shared by the event handlers and UpdateState; every change to it should be
        /// followed by UpdateState so the two public permissions stay in step.
        /// </summary>
        private bool isMuted;
        private bool isTinnitusOn;
        private bool isPlayingSupportedNoiseType;

        /// <summary>
        /// Initializes a new instance of the <see cref="TinnitusSoundsViewModelBase"/> class.
        /// </summary>
        /// <param name="tinnitusManager">TinnitusManager.</param>
        /// <param name="trimmerManager">TrimmerManager.</param>
        /// <param name="undoRedoManager">UndoRedoManager.</param>
        /// <param name="programManager">ProgramManager.</param>
        /// <param name="tinnitusSupport">TinnitusSupport.</param>
        /// <param name="connectedSidesInfo">Connected sides info.</param>
        /// <param name="viewModelSupport">Support object.</param>
        /// <param name="selectionSupport">SelectionSupport.</param>
        /// <param name="tinnitusSignalLevelFactory">Signal level factory.</param>
        /// <param name="sideCouplingDataFactory">Side coupling data factory.</param>
        protected TinnitusSoundsViewModelBase(
            Lazy<ITinnitusManager> tinnitusManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            TinnitusSignalLevel.Factory tinnitusSignalLevelFactory,
            SideCouplingData.Factory sideCouplingDataFactory)
            : base(viewModelSupport)
        {
            // The managers are held as Lazy, so each is resolved on its first .Value access and
            // not while the view model is being built.
            TinnitusManager = tinnitusManager;
            TrimmerManager = trimmerManager;
            UndoRedoManager = undoRedoManager;
            ProgramManager = programManager;
            TinnitusSupport = tinnitusSupport;
            ConnectedSidesInfo = connectedSidesInfo;
            SelectionSupport = selectionSupport;

            // One signal-level object per strict side, each built by the injected factory for its
            // side; Initialize and event subscription are later applied to both through
            // AsEnumerable.
            SignalLevels = new BinauralItem<TinnitusSignalLevel>
            {
                Left = tinnitusSignalLevelFactory(StrictSide.Left),
                Right = tinnitusSignalLevelFactory(StrictSide.Right)
            };

            // The binaural flag is passed as a lambda, so the selection's current IsBinaural value
            // is read whenever the coupling needs it rather than fixed at construction.
            SideCoupling = sideCouplingDataFactory(
                () => SelectionSupport.Value.IsBinaural,
                SideCouplingContext.Signal,
                null);
        }

        /// <summary>
        /// Tinnitus manager.
        /// </summary>
        protected Lazy<ITinnitusManager> TinnitusManager
        {
            get;
        }

        /// <summary>
        /// Trimmer manager.
        /// </summary>
        protected Lazy<ITrimmerManager> TrimmerManager
        {
            get;
        }

        /// <summary>
        /// Undo redo manager.
        /// </summary>
        protected Lazy<IUndoRedoManager> UndoRedoManager
        {
            get;
        }

        /// <summary>
        /// Program manager.
        /// </summary>
        protected Lazy<IProgramManager> ProgramManager
        {
            get;
        }

        /// <summary>
        /// Tinnitus support
        /// </summary>
        protected Lazy<ITinnitusSupport> TinnitusSupport
        {
            get;
        }

        /// <summary>
        /// Selection support.
        /// </summary>
        protected Lazy<ISelectionSupport> SelectionSupport
        {
            get;
        }

        /// <summary>
        /// Connected sides info
        /// </summary>
        protected Lazy<IKnowConnectedSides> ConnectedSidesInfo
        {
            get;
        }

        /// <summary>
        /// Gets signal level.
        /// </summary>
        public ObservableSideable<TinnitusSignalLevel> SignalLevels
        {
            get;
        }

        public SideCouplingData SideCoupling
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the noises type
        /// </summary>
        public TinnitusNoiseTypes NoiseTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tinnitus settings can be modified.
        /// </summary>
        public virtual bool CanModifySettings
        {
            // Stored through the base class's backing-value store, keyed by the property name;
            // UpdateState is the only writer in this class.
            get => GetBackingValue<bool>(nameof(CanModifySettings));
            set => SetBackingValue(value, nameof(CanModifySettings));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the signal level settings can be modified.
        /// </summary>
        public virtual bool CanModifySignalLevel
        {
            // UpdateState sets this true only when tinnitus is on, not muted and the noise type is
            // supported, so it can never be true while CanModifySettings is false.
            get => GetBackingValue<bool>(nameof(CanModifySignalLevel));
            set => SetBackingValue(value, nameof(CanModifySignalLevel));
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public override void Initialize()
        {
            // NoiseTypes is null until this line runs, and SubscribeToEvents and the refresh
            // handlers all dereference it, so the collection must be created before anything else
            // here.
            NoiseTypes = CreateNoiseTypeCollection();

            SignalLevels.AsEnumerable().ForEach(s => s.Initialize());
            NoiseTypes.Initialize();

            base.Initialize();

            // A full refresh, because no cached flag has been set yet at this point.
            UpdateState();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Every handler subscribed here is removed again in UnsubscribeFromEvents; a handler
            // added to one method needs a matching entry in the other.
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<TinnitusMuteStatusChangedEvent>(OnTinnitusMuteStateChanged);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);

            SignalLevels.AsEnumerable().ForEach(s => s.SubscribeToEvents());
            NoiseTypes.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<TinnitusMuteStatusChangedEvent>(OnTinnitusMuteStateChanged);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);

            SignalLevels.AsEnumerable().ForEach(s => s.UnsubscribeFromEvents());
            NoiseTypes.UnsubscribeFromEvents();
        }

        protected virtual void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent eventData)
        {
            // Events for other fitting sessions are ignored; for the active one, the per-side
            // levels and noise types reload and the flags are re-queried in full.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                SignalLevels.AsEnumerable().ForEach(s => s.Initialize());
                NoiseTypes.Initialize();
                UpdateState();
            }
        }

        protected override void OnInstrumentSettingsRequerySuggested(
            InstrumentSettingsRequerySuggestedEvent eventData)
        {
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                // The base handler is also called only for the active session, and it runs before
                // the local reload.
                base.OnInstrumentSettingsRequerySuggested(eventData);

                SignalLevels.AsEnumerable().ForEach(s => s.Initialize());
                NoiseTypes.Initialize();
                UpdateState();
            }
        }

        protected abstract TinnitusNoiseTypes CreateNoiseTypeCollection();

        protected abstract IEnumerable<string> SupportedNoiseTypes
        {
            get;
        }

        /// <summary>
        /// Reacts only to trimmer paths in the "Tinnitus" channel of the active program slot or of
        /// ProgramSlot.FlatNA, where the noise type trimmer lives. The cached flags are updated from
        /// the event itself, so UpdateState runs without a full requery.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // Trimmer changes from other fitting sessions leave the cached flags untouched.
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            bool relevantTrimmerChanged = false;
            // The active slot is looked up once and compared against every path in the event.
            var activeSlot = ProgramManager.Value.GetActiveProgram(e.FittingSessionId);
            foreach (var path in e.TrimmerPath)
            {
                var part = TrimmerPath.GetPart(path, TrimmerPathKey.BinauralChannelIdOrGroup);
                var name = TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerId);
                var slot = TrimmerPath.GetPart(path, TrimmerPathKey.ProgramSlot);

                // The slot is matched by comparing the path part against the slot name the locators write.
                if (part == "Tinnitus" && (slot == activeSlot.ToLocatorName() || slot == ProgramSlot.FlatNA.ToLocatorName()))
                {
                    if (name == "TinnitusOnOff")
                    {
                        // The on/off state is always read from ProgramSlot.FlatNA, even when the
                        // changed path belongs to the active program slot.
                        isTinnitusOn = TinnitusSupport.Value.IsTinnitusOn(e.FittingSessionId, ProgramSlot.FlatNA);
                        // Unmuting is requested only if tinnitus is now on, the cached state is
                        // muted and at least one side is connected; the cached isMuted is not
                        // cleared here and changes only when a mute event or another refresh sets
                        // it.
                        if (isTinnitusOn && isMuted && ConnectedSidesInfo.Value.ConnectedSides.Any())
                        {
                            TinnitusManager.Value.SetTinnitusMutedState(e.FittingSessionId, false);
                        }

                        relevantTrimmerChanged = true;
                    }
                    else if (name == "NoiseType")
                    {
                        // Only the changed path is read back; if no trimmer comes back, element is
                        // null and the noise type counts as unsupported.
                        var element = TrimmerManager.Value.GetTrimmers(e.FittingSessionId, new[] { path }).FirstOrDefault();
                        // A read-only noise-type trimmer counts as unsupported even when its value
                        // is in SupportedNoiseTypes.
                        isPlayingSupportedNoiseType = element != null &&
                            !element.IsReadOnly &&
                            SupportedNoiseTypes.Contains(element.Value);

                        isMuted = TinnitusManager.Value.IsTinnitusMuted(e.FittingSessionId);
                        relevantTrimmerChanged = true;
                    }
                }
            }

            // Several relevant paths in one event still cause a single recomputation, and an event
            // with no relevant path changes neither permission.
            if (relevantTrimmerChanged)
            {
                // The flags were just updated from the event, so the trimmer query in UpdateState
                // is skipped.
                UpdateState(refreshTrimmerState: false);
            }
        }

        private void UpdateState(bool refreshTrimmerState = true)
        {
            // With false, the cached flags are used as they are and only the two permissions are
            // recomputed.
            if (refreshTrimmerState)
            {
                var fittingSessionId = ActiveFittingSessionId;
                isTinnitusOn = TinnitusSupport.Value.IsTinnitusOn(fittingSessionId, ProgramSlot.FlatNA);
                // The binaural path is resolved into concrete paths, and only the first trimmer
                // returned decides whether the noise type is supported.
                var trimmerPath = TrimmerPath.CreateBinaural(SystemPart.SignalProcessing, ProgramSlot.FlatNA, "Tinnitus", "NoiseType");
                var path = TrimmerManager.Value.QueryTrimmerPaths(fittingSessionId, trimmerPath);
                var element = TrimmerManager.Value.GetTrimmers(fittingSessionId, path).FirstOrDefault();
                isPlayingSupportedNoiseType = element != null &&
                    !element.IsReadOnly &&
                    SupportedNoiseTypes.Contains(element.Value);

                isMuted = TinnitusManager.Value.IsTinnitusMuted(fittingSessionId);
            }

            // Example: on=true, muted=true, supported=true gives CanModifySettings=true and
            // CanModifySignalLevel=false; after unmuting, both become true.
            CanModifySettings = isTinnitusOn;
            CanModifySignalLevel = isTinnitusOn && !isMuted && isPlayingSupportedNoiseType;
        }

        private void OnTinnitusMuteStateChanged(TinnitusMuteStatusChangedEvent e)
        {
            // The muted flag is taken straight from the event, with no query to the tinnitus
            // manager.
            isMuted = e.Muted;
            UpdateState(false);
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // A change in connected sides re-reads only the mute state; the on/off and noise-type
            // flags keep their cached values.
            isMuted = TinnitusManager.Value.IsTinnitusMuted(ActiveFittingSessionId);
            UpdateState(false);
        }
    }
}
