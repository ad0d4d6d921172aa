using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    /// <summary>
    /// Represents the setting for the LowFrequencyEmphasis trimmers
    /// </summary>
    [Export(typeof(LowFrequencyEmphasis))]
    public class LowFrequencyEmphasis : BimodalDiscreteData
    {
        /// <summary>
        /// Factory of LowFrequencyEmphasis
        /// </summary>
        /// <param name="side">the used Side</param>
        /// <returns>an instance of the LowFrequencyEmphasis</returns>
        [ImportingFactory]
        public delegate LowFrequencyEmphasis Factory(StrictSide side);

        /// <summary>
        /// Initializes a new instance of the <see cref= "LowFrequencyEmphasis" /> class.
        /// </summary>
        [ImportingConstructor]
        public LowFrequencyEmphasis(StrictSide side, Lazy<IConfirmationService> confirmationService, Lazy<ISessionManager> sessionManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base("LowFrequencyEmphasis", side, confirmationService, sessionManager, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, frequencyLoweringTrimmerHelper)
        {
            // The item has no label key of its own, so the per-value label below is the only
            // caption shown.
            LabelKey = null;
        }

        /// <summary>
        /// Gets the label key for specified value.
        /// </summary>
        /// <param name="value">The value from trimmer.</param>
        /// <returns>The label key.</returns>
        protected override string GetValueLabelKey(string value)
        {
            // Every value returns the same key, so the value label does not change as the level
            // steps.
            return "String.Bimodal.LowFrequencyEmphasis";
        }
    }
}
