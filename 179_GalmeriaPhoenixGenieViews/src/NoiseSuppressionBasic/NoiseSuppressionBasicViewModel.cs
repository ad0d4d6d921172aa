/*
 * Backs the basic noise suppression screen. The constructor builds a beam former pattern control
 * and a noise management toggle from injected factories. Initialize takes a snapshot of the
 * instrument selection for the active fitting session, initializes both controls, and works out
 * whether any side has more than one microphone. Later, an instrument settings requery or a
 * program manager state change for the same session re-runs only the control refresh and the
 * IsAvailable check. Event subscription is passed on to both child controls, so their lifetime
 * follows this view model.
 */
using System;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.Core.Contracts.LiveTrimming.ParametricEqualizerTrimmerImplementations;
using Galmeria.Phoenix.GenieViews.NoiseSuppression;
// using Galmeria.Phoenix.UxServices;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionBasic
{
    [Export(typeof(NoiseSuppressionBasicViewModel), IsSingleton = false)]
    public class NoiseSuppressionBasicViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Both services are lazy, so they are resolved on first use in Initialize rather than at
        /// construction.
        /// </summary>
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Per-side snapshot taken once in Initialize. It is read only to compute
        /// TwoMicrophonesAvailable and is not refreshed by the event handlers.
        /// </summary>
        private Sideable<InstrumentKey> instruments;

        public TrimmerBasedHierarchicalUIData BeamFormerPattern { get; private set; }

        public NoiseManagementToggle NoiseManagementCommand { get; private set; }

        public UICommand ShowHelpCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        public bool TwoMicrophonesAvailable { get; set; }

        [ImportingConstructor]
        public NoiseSuppressionBasicViewModel(
           IViewModelSupport viewModelSupport,
           Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
           Lazy<IProgramInfoProvider> programInfoProvider,
           BeamFormerPattern.Factory beamFormerPatternFactory,
           NoiseManagementToggle.Factory noiseManagementToggleFactory)
            : base(viewModelSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.programInfoProvider = programInfoProvider;
            this.BeamFormerPattern = beamFormerPatternFactory();
            // The basic screen passes its own string key here, while the controls factory passes
            // "String.NoiseSuppression".
            this.NoiseManagementCommand = noiseManagementToggleFactory("String.NoiseSuppressionBasic");
        }

        public override void Initialize()
        {
            base.Initialize();
            // The snapshot must be taken before the microphone check below, which reads it.
            instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId);
            InitializeNoiseSuppression();

            // True if at least one strict side has an instrument without a single microphone. For
            // example, left single and right dual gives true, and both single gives false. With no
            // strict sides, Any returns false.
            TwoMicrophonesAvailable = instruments.StrictSides().Any(side => !InstrumentFeatures.HasSingleMicrophone(instruments.Value(side)));
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // "OpenHelp" is looked up each time the command runs, and the current HelpId is passed
            // in.
            ShowHelpCommand = new UICommand(() => GetCommand("OpenHelp").Execute(HelpId)) { Id = "Help" };
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // The handler is dispatched on the UI thread, so it can set bound properties directly.
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.UI);
            BeamFormerPattern.SubscribeToEvents();
            NoiseManagementCommand.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            BeamFormerPattern.UnsubscribeFromEvents();
            NoiseManagementCommand.UnsubscribeFromEvents();
        }

        protected override void OnInstrumentSettingsRequerySuggested([NotNull] InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Events from other fitting sessions are ignored.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                InitializeNoiseSuppression();
            }
        }

        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        public override string HelpId
        {
            get { return "Help.58_Fitting_SupportInNoise"; }
        }

        private void OnProgramManagerStateChanged([NotNull] ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                InitializeNoiseSuppression();
            }
        }

        /// <summary>
        /// Shared by Initialize and both event handlers. TwoMicrophonesAvailable is not recomputed
        /// here.
        /// </summary>
        private void InitializeNoiseSuppression()
        {
            BeamFormerPattern.Initialize();
            NoiseManagementCommand.Initialize();

            IsAvailable = programInfoProvider.Value.IsMicrophoneAvailableInProgram(ActiveFittingSessionId);
        }
    }
}
