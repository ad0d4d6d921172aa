/*
 * Pediatric directionality setting whose trimmers are shown only when directionality is supported
 * for a given side. The side comes from the factory delegate and is kept in this class, while the
 * base constructor receives null for its side. Availability combines the base check with a
 * directionality-support query on the current session's trimmer manager. Everything else is
 * inherited unchanged.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    [Export(typeof(PediatricDirectionalitySettingData), IsSingleton = false)]
    public class PediatricDirectionalitySettingData : PediatricSettingsData
    {
        private readonly StrictSide side;

        [ImportingConstructor]
        public PediatricDirectionalitySettingData(
            string trimmerName,
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerName, null, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator,
                fittingSupport, selectionSupport, sortingService, noiseSuppressionSupport)
        {
            this.side = side;
        }

        [ImportingFactory]
        public delegate PediatricDirectionalitySettingData Factory(string trimmerName, StrictSide side);

        /// <summary>
        /// Both conditions must hold. The support check uses the side stored here, not the null
        /// passed to the base, and it runs only when the base check passes, because &amp;&amp;
        /// short-circuits.
        /// </summary>
        protected override bool IsTrimmerAvailable(Trimmer trimmer)
        {
            return base.IsTrimmerAvailable(trimmer)
                && NoiseSuppressionTrimmerHelper.IsPediatricDirectionalitySupported(side, TrimmerManager.Value, FittingSupport.Value.SessionId);
        }
    }
}
