/*
 * Backs the bimodal fitting view with one BimodalSideData per side. Initialize refreshes both
 * sides and collects the trimmer paths of sides that have an instrument. It fetches prescribed
 * trimmers for those paths in one call and hands the result to both sides. Program-manager state
 * changes and instrument-settings requeries refresh both sides. A connected-instruments event
 * leaves for basic fitting when neither side supports bimodal or CROS reception is on. Events
 * carrying another fitting session id are ignored.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    [Export(typeof(BimodalViewModel), IsSingleton = false)]
    public class BimodalViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ICROSSupport> crosSupport;

        /// <summary>
        /// Left and Right are created once in the constructor and kept for the view model's
        /// lifetime.
        /// </summary>
        public ObservableSideable<BimodalSideData> Sides { get; }

        [ImportingConstructor]
        public BimodalViewModel(Lazy<ITrimmerManager> trimmerManager, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IFittingSupport> fittingSupport, Lazy<ICROSSupport> crosSupport,
            BimodalSideData.Factory bimodalSideDataFactory)
            : base(viewModelSupport)
        {
            this.trimmerManager = trimmerManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.crosSupport = crosSupport;
            Sides = new ObservableSideable<BimodalSideData>
            {
                Left = bimodalSideDataFactory(StrictSide.Left),
                Right = bimodalSideDataFactory(StrictSide.Right)
            };
        }

        public override void Initialize()
        {
            base.Initialize();
            List<string> pathsForPrescribedTrimmers = new List<string>();
            new[] { StrictSide.Left, StrictSide.Right }.ForEach(side =>
            {
                // Refresh runs before the paths are read so that a connected side's items are
                // initialized first.
                Sides[side].Refresh();
                // A side without an instrument adds no paths; the null check skips a side whose
                // path sequence is null.
                if (selectionSupport.Value.HasInstrument(side) && Sides[side].QueriedPaths != null)
                {
                    pathsForPrescribedTrimmers.AddRange(Sides[side].QueriedPaths);
                }
            });
            // One request covers both sides; with only Left connected, only Left's paths are sent,
            // yet the same array goes to both sides.
            Trimmer[] prescribedTrimmers = trimmerManager.Value.GetPrescribedTrimmers(fittingSupport.Value.SessionId, pathsForPrescribedTrimmers.ToArray());
            Sides.ForEach(side => side.SetPrescribedValue(prescribedTrimmers));
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // The side items subscribe together with this view model's own handlers;
            // UnsubscribeFromEvents undoes each of these steps.
            Sides.ForEach(c => c.SubscribeToEvents());
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            this.SubscribeToEvent<InstrumentsConnectedEvent>(OnInstrumentConnected);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            Sides.ForEach(c => c.UnsubscribeFromEvents());
            this.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            this.UnsubscribeFromEvent<InstrumentsConnectedEvent>(OnInstrumentConnected);
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Only events for the current fitting session trigger a refresh.
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                Sides.ForEach(c => c.Refresh());
            }
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            if (eventData.FittingSessionId == fittingSupport.Value.SessionId)
            {
                Sides.ForEach(c => c.Refresh());
            }
        }

        public void OnInstrumentConnected(InstrumentsConnectedEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                // IsSupported reflects each side's most recent Refresh, not the newly connected
                // instruments.
                bool isSupported = Sides.Any(x => x.IsSupported);
                bool isCROSEnabled = crosSupport.Value.GetCROSReception(fittingSupport.Value.SessionId);
                
                // Leaves when neither side supports bimodal or CROS reception is on; for example,
                // Left supported with CROS on still navigates away.
                if (!isSupported || isCROSEnabled)
                {
                    TryExecuteCommand("To_BasicFitting", "BasicFittingView");
                }
            }
            
        }

        public override string HelpId
        {
            get
            {
                // A help id supplied by the base class wins, and this bimodal topic is used only
                // when it returns null.
                return base.HelpId ?? "Help.64_Fitting_BimodalFitting";
            }
        }
    }
}
