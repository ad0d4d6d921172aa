/*
 * Builds matrix solution factories for the fine tuning assistant from services injected once. As a
 * singleton export, one creator holds the lazily resolved managers, event aggregator, string
 * resolver and grid service factory. Each Create call hands those same instances to a new
 * MatrixGenieSolutionViewModelFactory, together with the per-request session, sides, selection and
 * solutions. None of the lazy services is resolved here, so each is created only when a produced
 * factory first uses it.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    [Export(typeof(IFineTuningAssistantSolutionCreator<MatrixSolutionViewModelFactory>), IsSingleton = true)]
    internal class MatrixTrimmerSolutionCreator : IFineTuningAssistantSolutionCreator<MatrixSolutionViewModelFactory>
    {
        private readonly Lazy<IFineTuningAssistantManager> fineTuningAssistantManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IProgramManager> programManager;
        /// <summary>
        /// Factory delegate for the grid service; it is passed on unchanged, not invoked here.
        /// </summary>
        private readonly TrimmerBasedGridService.Factory trimmerBasedGridService;

        [ImportingConstructor]
        public MatrixTrimmerSolutionCreator(
            Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IProgramManager> programManager,
            TrimmerBasedGridService.Factory trimmerBasedGridService)
        {
            this.fineTuningAssistantManager = fineTuningAssistantManager;
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.eventAggregator = eventAggregator;
            this.stringResolver = stringResolver;
            this.programManager = programManager;
            this.trimmerBasedGridService = trimmerBasedGridService;
        }

        /// <summary>
        /// Returns a fresh factory on each call, typed as the base MatrixSolutionViewModelFactory;
        /// nothing is cached, so two calls with the same arguments give two separate objects. The
        /// service arguments follow MatrixGenieSolutionViewModelFactory's parameter order, with
        /// undoRedoManager ahead of trimmerManager, which differs from the field order here.
        /// </summary>
        public MatrixSolutionViewModelFactory Create(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Sideable<Solution> solutions,
            bool isSolutionCombinedWithOtherSolution)
            => new MatrixGenieSolutionViewModelFactory(
                   fittingSessionId,
                   availableSides,
                   selectedCategory,
                   selectedTopic,
                   selectedComplaint,
                   solutions,
                   isSolutionCombinedWithOtherSolution,
                   fineTuningAssistantManager, undoRedoManager,
                   trimmerManager, eventAggregator, stringResolver,
                   programManager, trimmerBasedGridService
                );
    }
}
