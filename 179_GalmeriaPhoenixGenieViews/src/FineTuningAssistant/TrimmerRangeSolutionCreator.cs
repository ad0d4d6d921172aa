/*
 * Builds trimmer range solution factories for the fine tuning assistant. One singleton creator
 * keeps the injected lazy services. Each Create call passes them, with the per-request session,
 * sides, selection and solutions, to a new TrimmerRangeViewModelFactory. The only value computed
 * here is the generation flag, read from the selection support when the factory is created.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    [Export(typeof(IFineTuningAssistantSolutionCreator<TrimmerRangeViewModelFactoryBase>), IsSingleton = true)]
    internal class TrimmerRangeSolutionCreator : IFineTuningAssistantSolutionCreator<TrimmerRangeViewModelFactoryBase>
    {
        private readonly Lazy<IFineTuningAssistantManager> fineTuningAssistantManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        /// <summary>
        /// Unlike the other services, this one is resolved inside Create on every call.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        [ImportingConstructor]
        public TrimmerRangeSolutionCreator(
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<ISelectionSupport> selectionSupport)
        {
            this.fineTuningAssistantManager = fineTuningAssistantManager;
            this.eventAggregator = eventAggregator;
            this.undoRedoManager = undoRedoManager;
            this.conditionCatalog = conditionCatalog;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.phoenixStringResolver = phoenixStringResolver;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Each call asks IsSelectedHiGenerationOrLater with version 7.0 and passes the answer as
        /// the factory's isGen7OrHigher flag. The flag is fixed for that factory, so a later change
        /// of selection is reflected only by a new Create call. The other services go through still
        /// unresolved, and the result is typed as TrimmerRangeViewModelFactoryBase.
        /// </summary>
        public TrimmerRangeViewModelFactoryBase Create(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Sideable<Solution> solutions,
            bool isSolutionCombinedWithOtherSolution
            ) => new TrimmerRangeViewModelFactory(
                fittingSessionId,
                availableSides,
                selectedCategory,
                selectedTopic,
                selectedComplaint,
                solutions,
                fineTuningAssistantManager, eventAggregator, undoRedoManager, conditionCatalog, noiseSuppressionSupport, phoenixStringResolver,
                selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)));
    }
}
