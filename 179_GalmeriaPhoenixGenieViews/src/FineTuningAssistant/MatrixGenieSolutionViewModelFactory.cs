/*
 * Supplies the matrix-based solution factory for the fine tuning assistant, adding view-specific
 * choices to the shared MatrixSolutionViewModelFactory. It publishes the highlighted graph range
 * for a side and names the gain trimmer "CollapsedGain". It builds row headers with a leading
 * "MPO" row and takes collapsed column headers from GainTrimmerHelper. Undo/redo action names are
 * formed through UndoRedoActionHelper. Instances are created by MatrixTrimmerSolutionCreator, one
 * per Create call.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    /// <summary>
    /// Includes methods for creating matrix based solutions.
    /// </summary>
    public class MatrixGenieSolutionViewModelFactory : MatrixSolutionViewModelFactory
    {
        /// <summary>
        /// Forwards every argument to the base constructor. The base call takes trimmerManager
        /// before fineTuningAssistantManager, the reverse of this constructor's order, so both
        /// lists must be checked when either signature changes.
        /// </summary>
        public MatrixGenieSolutionViewModelFactory(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Sideable<Solution> solutions,
            bool isSolutionCombinedWithOtherSolution,
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IProgramManager> programManager,
            TrimmerBasedGridService.Factory trimmerBasedGridService
            )
            : base(
                fittingSessionId,
                availableSides,
                selectedCategory,
                selectedTopic,
                selectedComplaint,
                solutions,
                isSolutionCombinedWithOtherSolution,
                trimmerManager,
                fineTuningAssistantManager,
                undoRedoManager,
                eventAggregator,
                stringResolver,
                programManager,
                trimmerBasedGridService)
        {

        }

        /// <summary>
        /// Wraps the given range in FrequencyRangeData and publishes it for this factory's
        /// FittingSessionId and the given side.
        /// </summary>
        protected override void ShowHighlightedGraph(StrictSide side, PhoenixRange range, Solution solution = null)
        {
            base.PublishEvent(new HighlightedGraphCurveDataChangedEvent() { FittingSessionId = FittingSessionId, Side = side, Data = new FrequencyRangeData(range) });
        }

        protected override string GainTrimmerName => "CollapsedGain";

        /// <summary>
        /// Puts one "MPO" header ahead of the headers GainGridHelper builds from the levels. For
        /// three levels the result has four entries: "MPO", then the helper's three level headers.
        /// </summary>
        protected override string[] GetMatrixRowHeaderNames(double[] levels)
        {
            return new List<string>{"MPO"}.Concat(GainGridHelper.RowHeaders(levels)).ToArray();
        }

        /// <summary>
        /// Column headers come entirely from GainTrimmerHelper for the given count.
        /// </summary>
        protected override string[] GetMatrixCollapsedColumnHeaderNames(int columnsCount) => GainTrimmerHelper.GetCollapsedColumnHeaders(columnsCount);

        /// <summary>
        /// Passes the label key and sides straight to the helper.
        /// </summary>
        protected override string GetUndoRedoActionName(string solutionLabelKey, StrictSide[] sides) => UndoRedoActionHelper.GetUndoRedoActionName(solutionLabelKey, sides);

        /// <summary>
        /// Passes the two label keys as formatting parameters in right-then-left order, and passes
        /// no sides.
        /// </summary>
        protected override string GetUndoRedoActionName(string actionFormattingKey, StrictSide[] sides, string labelKeyRight, string labelKeyLeft)
            => UndoRedoActionHelper.GetUndoRedoActionName(actionFormattingKey: actionFormattingKey, sides: null, parameters: [labelKeyRight, labelKeyLeft]);
    }
}
