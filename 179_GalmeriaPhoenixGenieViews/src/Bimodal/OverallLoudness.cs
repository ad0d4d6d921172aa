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
    /// Represents the setting for the OverallLoudnessOnSetting trimmers
    /// </summary>
    [Export(typeof(OverallLoudness))]
    public class OverallLoudness : BimodalDiscreteData
    {
        /// <summary>
        /// Factory of OverallLoudness
        /// </summary>
        /// <param name="side">the used Side</param>
        /// <returns>an instance of the OverallLoudness</returns>
        [ImportingFactory]
        public delegate OverallLoudness Factory(StrictSide side);

        /// <summary>
        /// Initializes a new instance of the <see cref= "OverallLoudness" /> class.
        /// </summary>
        [ImportingConstructor]
        public OverallLoudness(StrictSide side, Lazy<IConfirmationService> confirmationService, Lazy<ISessionManager> sessionManager, Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base("OverallLoudness", side, confirmationService, sessionManager, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, frequencyLoweringTrimmerHelper)
        {
        }
    }
}
