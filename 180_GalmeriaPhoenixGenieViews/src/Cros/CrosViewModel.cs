/*
 * View model for the CROS screen, built on CrosViewModelBase. It adds an info command and two
 * flags: IsEnabled, true when the selection is not binaural, and IsAvailable, true when program
 * slot Pr2 of the current fitting session has a microphone. Both flags are set in Initialize.
 * Instrument settings, program manager and connection events refresh them, but only for the
 * session in FittingSupport. When instruments connect with CROS off on both sides, it tries to
 * move to basic fitting. CrosModule calls Configure to hand over the graph view names.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.Localization;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Cros;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.GenieViews.Reminders;

namespace Galmeria.Phoenix.GenieViews.Cros
{
    [Export(new[] { typeof(CrosViewModel) }, IsSingleton = false)]
    public class CrosViewModel : CrosViewModelBase
    {
        // These services are held as Lazy, so they are resolved only when a flag is first
        // computed.
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        public Sideable<string> GraphViewNames { get; private set; }

        public UICommand ShowInfoCommand
        {
            get { return GetBackingValue<UICommand>(); }
            private set { SetBackingValue(value); }
        }

        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        [ImportingConstructor]
        public CrosViewModel(
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ICROSSupport> crosSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            CrosSourceMixingData.Factory crosSourceMixingDataFactory,
            CrosStreamBalanceData.Factory crosStreamBalanceDataFactory)
            : base(trimmerManager, crosSupport, viewModelSupport, fittingSupport, crosSourceMixingDataFactory, 
                crosStreamBalanceDataFactory)
        {
            this.selectionSupport = selectionSupport;
            this.programInfoProvider = programInfoProvider;
        }

        // The base setup runs first. The two flags are then computed once, and the event handlers
        // below keep them current.
        public override void Initialize()
        {
            base.Initialize();

            // Both CROS data objects are switched to simple undo/redo.
            CrosSourceMixing.UseSimpleUndoRedo();
            CrosStreamBalance.UseSimpleUndoRedo();

            UpdateIsEnabled();
            UpdateIsAvailable();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Wraps the command registered as "Launch_CrosInfo" and gives it the same Id plus the
            // "PdfInfo" graphic.
            ShowInfoCommand = new UICommand(GetCommand("Launch_CrosInfo"), null, null)
            {
                Id = "Launch_CrosInfo",
                GraphicKey = "PdfInfo"
            };
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // The handler runs on the main thread. UnsubscribeFromEvents removes it again.
            SubscribeToEvent<InstrumentsConnectedEvent>(OnInstrumentConnected, EventThread.Main);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<InstrumentsConnectedEvent>(OnInstrumentConnected);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            base.OnInstrumentSettingsRequerySuggested(e);

            // Events from other fitting sessions are ignored.
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                UpdateIsEnabled();
                UpdateIsAvailable();
            }
        }

        protected override void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            base.OnProgramManagerStateChanged(e);

            // Program manager changes can affect microphone use in Pr2, so only IsAvailable is
            // recomputed, not IsEnabled.
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                UpdateIsAvailable();
            }
        }

        private void OnInstrumentConnected(InstrumentsConnectedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                // When CROS is off on both sides, it tries to leave this screen through
                // "To_BasicFitting". Availability is still recomputed afterwards.
                if (!IsCrosEnabled.Right && !IsCrosEnabled.Left)
                    TryExecuteCommand("To_BasicFitting");
                UpdateIsAvailable();
            }
        }

        private void UpdateIsAvailable()
        {
            IsAvailable = programInfoProvider.Value.IsMicrophoneAvailableInProgram(FittingSupport.Value.SessionId, ProgramSlot.Pr2, false);
        }

        private void UpdateIsEnabled()
        {
            // Example: one selected instrument gives true, and a binaural selection gives false.
            IsEnabled = !selectionSupport.Value.IsBinaural;
        }

        public override string HelpId => "Help.63_Fitting_CROS";

        public void Configure(Sideable<string> graphViewNames)
        {
            GraphViewNames = graphViewNames;
        }
    }
}
