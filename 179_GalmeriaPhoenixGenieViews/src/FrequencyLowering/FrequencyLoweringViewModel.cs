/*
 * View model for the frequency lowering screen. It holds one FrequencyLoweringSide per ear plus
 * side-coupling state and keeps them in step with fitting-session events. Initialize first fetches
 * prescribed trimmer values for both ears, then initializes and refreshes side coupling.
 * Program-manager state changes refresh the sides and the coupling; instrument-settings requery
 * events also fetch prescribed values again. Both handlers ignore events from other fitting
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FrequencyLowering
{
    [Export]
    public class FrequencyLoweringViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        public ObservableSideable<FrequencyLoweringSide> Sides { get; }
        public SideCouplingData SideCoupling { get; }

        /// <summary>
        /// The ear panes of the view (right ear in the first column).
        /// </summary>
        public FrequencyLoweringSide RightChannelContent => Sides.Right;
        public FrequencyLoweringSide LeftChannelContent => Sides.Left;

        /// <summary>
        /// The settings take input while either ear has an instrument.
        /// </summary>
        public bool IsEnabled => Sides.Any(side => side.IsAvailable);

        [ImportingConstructor]
        public FrequencyLoweringViewModel(Lazy<ITrimmerManager> trimmerManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            FrequencyLoweringSide.Factory frequencyLoweringSideFactory,
            SideCouplingData.Factory sideCouplingDataFactory)
            : base(viewModelSupport)
        {
            this.trimmerManager = trimmerManager;
            this.selectionSupport = selectionSupport;

            // Coupling availability depends on a binaural selection and on the
            // IsSideCouplingEnabled check. If that delegate runs before Sides is assigned, the
            // null-conditional access in IsSideCouplingEnabled makes it return false.
            SideCoupling = sideCouplingDataFactory(
                () => selectionSupport.Value.IsBinaural,
                 SideCouplingContext.Global, // the default context (None -> Global)
                 IsSideCouplingEnabled);

            Sides = new ObservableSideable<FrequencyLoweringSide>
                    {
                        Left = frequencyLoweringSideFactory.Invoke(StrictSide.Left),
                        Right = frequencyLoweringSideFactory.Invoke(StrictSide.Right),
                    };
            // IsEnabled is computed and has no setter, so a change of IsAvailable on any side is
            // forwarded as a change of IsEnabled.
            Sides.ForEach(side => side.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(FrequencyLoweringSide.IsAvailable))
                {
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            });
        }

        public override void Initialize()
        {
            base.Initialize();

            // SetSidesPrescribedValue refreshes each side as well, so the sides are up to date
            // before coupling state is computed.
            SetSidesPrescribedValue();

            SideCoupling.Initialize();
            RefreshSideCoupling();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Pairs with the SideCoupling.Initialize call in Initialize.
            SideCoupling.Uninitialize();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            Sides.ForEach(c => c.SubscribeToEvents());
            // Delivered on the main thread, so side refreshes and coupling property changes happen
            // there.
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            Sides.ForEach(c => c.UnsubscribeFromEvents());
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Events for any other fitting session are ignored.
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                Sides.ForEach(c => c.Refresh());
                RefreshSideCoupling();
            }           
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Unlike the state-change handler, this also fetches prescribed values again. That
            // call already refreshes each side, so the sides are refreshed twice on this path.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                SetSidesPrescribedValue();
                Sides.ForEach(c => c.Refresh());
                RefreshSideCoupling();
            }
        }

        public override string HelpId
        {
            get
            {
                return "Help.48_Fitting_Speech_Rescue";
            }
        }

        private Boolean IsSideCouplingEnabled()
        {
            // True only when both ears' enable commands exist and can execute. A null anywhere in
            // the chain makes the comparison with true false.
            return Sides?.Left?.FrequencyLoweringEnableCommand?.CanExecute() == true 
                && Sides?.Right?.FrequencyLoweringEnableCommand?.CanExecute() == true;
        }

        private void RefreshSideCoupling()
        {
            SideCoupling.RefreshState();
            // If coupling is disabled after the refresh but still on, it is switched off, so it
            // never stays on while disabled.
            if (!SideCoupling.IsEnabled && SideCoupling.IsSideCouplingOn)
                SideCoupling.IsSideCouplingOn = false;
        }

        [RQM(35466, "https://tracker.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=35466")]
        private void SetSidesPrescribedValue()
        {
            // Paths from both ears are collected so that one trimmer-manager query covers the
            // active session.
            var pathsForPrescribedTrimmers = new List<String>();
            new[] { StrictSide.Left, StrictSide.Right }.ForEach(side =>
            {
                Sides[side].Refresh();
                // An ear without an instrument contributes no paths, and a null path set is
                // skipped.
                if (selectionSupport.Value.HasInstrument(side)
                    && Sides[side].QueriedPaths != null)
                {
                    pathsForPrescribedTrimmers.AddRange(Sides[side].QueriedPaths);
                }
            });
            var prescribedTrimmers = trimmerManager.Value.GetPrescribedTrimmers(ActiveFittingSessionId,
                pathsForPrescribedTrimmers.ToArray());
            // Each side receives the full array, including the other ear's trimmers.
            Sides.ForEach(side => side.SetPrescribedValue(prescribedTrimmers));
        }
    }
}
