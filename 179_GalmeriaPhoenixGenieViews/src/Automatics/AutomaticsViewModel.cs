/*
 * Shows six automatics controls from a factory and keeps them and an overall availability flag in
 * step with the active fitting session. Initialize fills the list once, then runs InitializeData.
 * InitializeData re-initializes every control, recomputes availability and sets a feedback limit
 * restore point. Program manager changes and instrument settings requery events repeat that
 * refresh, while microphone mute changes only recompute availability. Every handler ignores events
 * for other sessions. CleanupAfterClosing removes the restore point for the session.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.Automatics
{
    /// <summary>
    /// ViewModel for the automatics controls
    /// </summary>
    [Export(typeof(AutomaticsViewModel), IsSingleton = false)]
    public class AutomaticsViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Dependencies are Lazy, so each service is resolved only on its first Value access, not
        /// when the view model is built.
        /// </summary>
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IAutomaticsControlsFactory> automaticsControlsFactory;

        /// <summary>
        /// Gets the list of available automatics features.
        /// </summary>
        public UICollection<IAutomaticsControl> AutomaticsFeatures { get; } = new UICollection<IAutomaticsControl>();

        /// <summary>
        /// Only stores the lazy references. No service is resolved until Initialize or an event
        /// handler reads Value.
        /// </summary>
        [ImportingConstructor]
        public AutomaticsViewModel(
            Lazy<IFeedbackLimitManager> feedbackLimitManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IAutomaticsControlsFactory> automaticsControlsFactory,
            IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            this.feedbackLimitManager = feedbackLimitManager;
            this.programManager = programManager;
            this.tinnitusSupport = tinnitusSupport;
            this.programInfoProvider = programInfoProvider;
            this.automaticsControlsFactory = automaticsControlsFactory;
        }

        public override string HelpId => "Help.20_Fitting_Automatics";

        /// <summary>
        /// True only when the microphone is not muted, the active program is not coil-only and at
        /// least one control reports itself available, as computed by IsToolAvailable.
        /// </summary>
        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            // The array order sets the display order of the controls. SubscribeToEvents and
            // UnsubscribeFromEvents iterate this list, so a control missing from it when
            // subscription happens gets no event subscriptions.
            AutomaticsFeatures.AddRange(new[]
            {
                automaticsControlsFactory.Value.GetTransientNoiseReduction(),
                automaticsControlsFactory.Value.GetNewWindNoiseReduction(),
                automaticsControlsFactory.Value.GetBinauralNoiseManagement(),
                automaticsControlsFactory.Value.GetBinauralBroadband(),
                automaticsControlsFactory.Value.GetSilencerControl(),
                automaticsControlsFactory.Value.GetFeedbackShieldBinaural(),
            });

            base.Initialize();
            InitializeData();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Undoes the restore point that InitializeData sets for this session ID.
            feedbackLimitManager.Value.RemoveRestorePoint(ActiveFittingSessionId);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Both handlers are marshalled to the main thread, which lets them set the bound
            // IsAvailable property directly.
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.MainThread);
            SubscribeToEvent<MicrophoneMutedStateChangedEvent>(OnMicrophoneMutedStateChanged, EventThread.MainThread);
            // Each control subscribes to its own events alongside the view model, and
            // UnsubscribeFromEvents mirrors this loop.
            foreach (IAutomaticsControl feature in AutomaticsFeatures)
            {
                feature.SubscribeToEvents();
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<MicrophoneMutedStateChangedEvent>(OnMicrophoneMutedStateChanged);
            foreach (IAutomaticsControl feature in AutomaticsFeatures)
            {
                feature.UnsubscribeFromEvents();
            }
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            // Events for other fitting sessions are ignored, so neither the base handling nor the
            // refresh runs for them.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                base.OnInstrumentSettingsRequerySuggested(eventData);
                InitializeData();
            }
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                InitializeData();
            }
        }

        private void OnMicrophoneMutedStateChanged(MicrophoneMutedStateChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                // Only availability depends on the mute state, so the controls themselves are not
                // re-initialized here.
                IsAvailable = IsToolAvailable();
            }
        }

        /// <summary>
        /// Controls are initialized before availability is computed because IsToolAvailable reads
        /// each control's IsAvailable. The restore point is set again on every refresh, including
        /// each program change and settings requery.
        /// </summary>
        private void InitializeData()
        {
            foreach (var feature in AutomaticsFeatures)
            {
                feature.Initialize();
            }

            IsAvailable = IsToolAvailable();
            feedbackLimitManager.Value.SetRestorePoint(ActiveFittingSessionId);
        }

        private bool IsToolAvailable()
        {
            // Both conditions are checked for the current program slot and the active program
            // template of the session.
            bool isMicrophoneMuted = tinnitusSupport.Value.IsMicrophoneMuted(ActiveFittingSessionId, ProgramSlot.Current);
            bool isCoilOnlyProgram = programInfoProvider.Value.IsCoilOnlyProgram(
                ProgramManagerHelper.GetActiveProgramTemplate(programManager.Value, ActiveFittingSessionId));

            // Either condition alone disables the whole tool. For example, a muted microphone
            // yields false even if all six controls are available.
            if (isMicrophoneMuted || isCoilOnlyProgram)
            {
                return false;
            }
            // A single available control is enough to return true, and an empty list yields false.
            return AutomaticsFeatures?.Any(feature => feature.IsAvailable) ?? false;
        }
    }
}
