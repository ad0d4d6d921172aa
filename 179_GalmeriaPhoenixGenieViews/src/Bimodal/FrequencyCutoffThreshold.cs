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
    /// Represents the setting for the FrequencyCutoffThresholdOnSetting trimmers
    /// </summary>
    [Export(typeof(FrequencyCutoffThreshold))]
    public class FrequencyCutoffThreshold : BimodalDiscreteData
    {
        /// <summary>
        /// Gets a value indicating whether the setting is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // This member hides the base IsEnabled rather than overriding it, so it is used
                // only when the item is reached through this type or through a binding by name. It
                // is enabled only while frequency lowering is off and the frequency cutoff is
                // active, and it must still meet the base conditions.
                return !IsFrequencyLoweringEnabled && IsFrequencyCutoffActiveOn && base.IsEnabled;
            }
        }

        /// <summary>
        /// Factory of FrequencyCutoffThreshold
        /// </summary>
        /// <param name="side">the used Side</param>
        /// <returns>an instance of the FrequencyCutoffThreshold</returns>
        [ImportingFactory]
        public delegate FrequencyCutoffThreshold Factory(StrictSide side);

        /// <summary>
        /// Initializes a new instance of the <see cref= "FrequencyCutoffThreshold" /> class.
        /// </summary>
        [ImportingConstructor]
        public FrequencyCutoffThreshold(StrictSide side, Lazy<IConfirmationService> confirmationService, Lazy<ISessionManager> sessionManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base("FrequencyCutoffThreshold", side, confirmationService, sessionManager, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, frequencyLoweringTrimmerHelper)
        {
        }
    }
}
