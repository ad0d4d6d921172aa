/*
 * Drives a sound-perception tab that shows three trimmer controls for each available side, plus a
 * side-coupling helper. Initialize builds the controls and the coupling data. It then decides
 * whether the tab has content, meaning a General program with a supported rationale, and whether
 * the tab is enabled. Activation refreshes the controls and subscribes them to events;
 * deactivation unsubscribes them. Program-manager and instrument-settings events for the current
 * fitting session refresh the trimmer data and recompute the enabled state, which also changes the
 * tab description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.SoundPerception
{
    [Export(typeof(SoundPerceptionViewModel), IsSingleton = false)]
    public class SoundPerceptionViewModel : PhoenixViewModelBase, Prism.IActiveAware, IContentAware
    {
        /// <summary>
        /// Starting with an empty handler lets the IsActive setter raise this event without a null
        /// check.
        /// </summary>
        public event EventHandler IsActiveChanged = (_, _) => { };

        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ISideCouplingManager> sideCouplingManager;
        private Lazy<IFittingSupport> FittingSupport { get; }

        /// <summary>
        /// Flattens the per-side arrays into one sequence, so callers act on both sides at once.
        /// </summary>
        private IEnumerable<SoundPerceptionSelection> AllControls => SoundPerceptionControls.SelectMany(control => control);
        public bool IsEnabled
        {
            get => isEnabled;
            protected set
            {
                // Notifications fire only on a real change, so setting the same value twice raises
                // nothing.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsEnabledChanged;
        public SideCouplingData SideCoupling { get; private set; }
        public Sideable<bool> HasInstrument { get; private set; }
        public ObservableSideable<SoundPerceptionSelection[]> SoundPerceptionControls { get; private set; }

        [LanguageChangeAware]
        public string TabDescription => IsEnabled ? null : "String.SoundPerception.Tab.Description".GetString();
        public bool HasContentToShow { get; private set; }

        public bool IsActive
        {
            get => GetBackingValue<bool>();
            set
            {
                if (value == IsActive)
                {
                    return;
                }

                SetBackingValue(value);
                // The backing value is stored before OnActivate runs, so UpdateTrimmerData already
                // sees IsActive as true and refreshes the controls.
                if (IsActive)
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

        /// <summary>
        /// A General program counts as supported if any one of its rationale names appears in this
        /// list.
        /// </summary>
        private readonly IEnumerable<string> supportedRationales = new[] { "FVM.FittingRationale.VACPlus", "FVM.FittingRationale.DSESP", "FVM.FittingRationale.DSElin" };
        private readonly IEnumerable<string> trimmerNames = new[] { "BrightnessPerception", "FullnessPerception", "SoftSoundPerception" };

        private bool isEnabled = true;

        [ImportingConstructor]
        public SoundPerceptionViewModel(Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IFittingSupport> fittingSupport, Lazy<ISideCouplingManager> sideCouplingManager) : base(viewModelSupport)
        {
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            eventAggregator = viewModelSupport.EventAggregator;
            this.selectionSupport = selectionSupport;
            this.sideCouplingManager = sideCouplingManager;
            FittingSupport = fittingSupport;
        }

        public override void Initialize()
        {
            HasInstrument = new Sideable<bool>
            {
                Left = selectionSupport.Value.HasLeftInstrument,
                Right = selectionSupport.Value.HasRightInstrument
            };
            SoundPerceptionControls = new ObservableSideable<SoundPerceptionSelection[]>();
            // Only sides reported as available get an entry, so with a single instrument
            // AllControls holds just three controls.
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                SoundPerceptionControls[side] = trimmerNames.Select(trimmerName => new SoundPerceptionSelection(trimmerName, side, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, FittingSupport, selectionSupport)).ToArray();
            }
            // Coupling availability is passed as a delegate, so it is evaluated against the
            // controls' current state each time rather than once here.
            SideCoupling = new SideCouplingData(() => IsSideCouplingAvailable(), SideCouplingContext.General, null, sideCouplingManager, FittingSupport, eventAggregator);
            base.Initialize();
            // This runs after base.Initialize, once the controls and SideCoupling exist.
            UpdateAvailabilityAndEnabled();
        }

        private bool IsSideCouplingAvailable()
        {
            if (selectionSupport.Value.IsBinaural)
            {
                // Groups the controls from both sides by Id and returns true if any group is fully
                // enabled. For example, if BrightnessPerception is enabled left and right, this is
                // true; if it is enabled only on the left, that group alone does not count.
                return AllControls.GroupBy(control => control.Id).Any(group => group.All(control => control.IsEnabled));
            }
            return false;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Relies on Initialize having created SideCoupling.
            SideCoupling.Uninitialize();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Events from other fitting sessions are ignored by comparing session ids.
            if (eventData.FittingSessionId == FittingSupport.Value.SessionId)
            {
                UpdateTrimmerData();
                UpdateIsEnabled();
            }
        }

        public override string HelpId => "Help.17_Fitting_Controls_SoundPerception";

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                UpdateTrimmerData();
                UpdateIsEnabled();
            }
        }

        private void OnActivate()
        {
            UpdateTrimmerData();
            AllControls.ForEach(control => control.SubscribeToEvents());
        }

        private void OnDeactivate()
        {
            // Mirrors OnActivate, so that inactive tabs keep no control subscriptions.
            AllControls.ForEach(control => control.UnsubscribeFromEvents());
        }

        private void UpdateTrimmerData()
        {
            // Controls are reinitialized only while the tab is active. While inactive, their state
            // can be stale, which is why IsSoundPerceptionEnabled queries the trimmer manager
            // instead.
            if (IsActive)
            {
                AllControls.ForEach(control => control.Initialize());
                SideCoupling.RefreshState();
            }
        }

        private void UpdateAvailabilityAndEnabled()
        {
            // The enabled state is computed only when there is content. Otherwise IsEnabled keeps
            // its initial true.
            HasContentToShow = IsSoundPerceptionAvailable();
            if (HasContentToShow)
            {
                UpdateIsEnabled();
            }
        }

        private void UpdateIsEnabled()
        {
            IsEnabled = IsSoundPerceptionEnabled();
            // TabDescription depends on IsEnabled, but the IsEnabled setter notifies only its own
            // name, so it is raised here explicitly.
            RaisePropertyChanged(nameof(TabDescription));
        }

        private bool IsSoundPerceptionAvailable()
        {
            // Programs with null Rationales are filtered out first, so the Select below never
            // touches a null collection.
            return programManager.Value.GetAvailablePrograms(FittingSupport.Value.SessionId)
                                    .Where(pc => pc.ProgramValue.Name.Contains("General") && pc.Rationales != null)
                                    .Any(p => p.Rationales.Select(r => r.Name).Intersect(supportedRationales).Any());
        }

        private bool IsSoundPerceptionEnabled()
        {
            if (IsActive)
            {
                // While the tab is active, the controls were refreshed by UpdateTrimmerData, so
                // their availability is current.
                return AllControls.Any(control => control.IsAvailable);
            }

            // Builds a query path for the SoundPerception trimmers in the Temp1 program slot. Any
            // returned trimmer name that matches one of the three names enables the tab.
            string allTrimmerPaths = TrimmerPath.Create(SystemPart.Global, null, ProgramSlot.Temp1, "SoundPerception", null);
            var availableTrimmerNames = trimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, allTrimmerPaths)
                .Select(path => TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName));
            return availableTrimmerNames.Intersect(trimmerNames).Any();
        }
    }
}
