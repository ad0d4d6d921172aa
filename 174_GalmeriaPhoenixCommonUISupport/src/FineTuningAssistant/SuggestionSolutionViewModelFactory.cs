/*
 * Creates view-model factories for suggestion-type solutions and turns each factory's per-side
 * solutions into UI data. SuggestionSolutionCreator is exported as a singleton and passes its
 * injected lazy services to every factory it creates, so callers supply only the session and
 * selection data. CreateSolution builds one hierarchical entry for each side that has a solution,
 * with one item per text id. It also reports the solution's priority and whether the solution is
 * combined with another type.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    /// <summary>
    /// Because the export is a singleton, one creator instance is shared. It keeps no per-call
    /// state, only the three lazy services.
    /// </summary>
    [Export(typeof(IFineTuningAssistantSolutionCreator<SuggestionSolutionViewModelFactory>), IsSingleton = true)]
    internal class SuggestionSolutionCreator : IFineTuningAssistantSolutionCreator<SuggestionSolutionViewModelFactory>
    {
        private readonly Lazy<IFineTuningAssistantManager> fineTuningAssistantManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;

        [ImportingConstructor]
        internal SuggestionSolutionCreator(Lazy<IFineTuningAssistantManager> fineTuningAssistantManager, Lazy<IEventAggregator> eventAggregator, Lazy<IUndoRedoManager> undoRedoManager)
        {
            this.fineTuningAssistantManager = fineTuningAssistantManager;
            this.eventAggregator = eventAggregator;
            this.undoRedoManager = undoRedoManager;
        }

        /// <summary>
        /// Each call returns a new factory. The lazy services are handed over without reading their
        /// Value, so nothing is resolved at this point.
        /// </summary>
        public SuggestionSolutionViewModelFactory Create(string fittingSessionId, StrictSide[] availableSides, Category selectedCategory, Topic selectedTopic, Complaint selectedComplaint, Sideable<Solution> solutions, bool isSolutionCombinedWithOtherSolution)
        {
            return new SuggestionSolutionViewModelFactory(fittingSessionId, availableSides, selectedCategory, selectedTopic, selectedComplaint, solutions, isSolutionCombinedWithOtherSolution, fineTuningAssistantManager, eventAggregator, undoRedoManager);
        }
    }

    public class SuggestionSolutionViewModelFactory : SolutionBase
    {
        private readonly Sideable<Solution> solutions;
        /// <summary>
        /// Copied unchanged into IsSolutionCombinedWithOtherType in the UI data.
        /// </summary>
        private readonly bool isSolutionCombinedWithOtherSolution;

        public SuggestionSolutionViewModelFactory(string fittingSessionId, StrictSide[] availableSides, Category selectedCategory, Topic selectedTopic, Complaint selectedComplaint, Sideable<Solution> solutions, bool isSolutionCombinedWithOtherSolution, Lazy<IFineTuningAssistantManager> fineTuningAssistantManager, Lazy<IEventAggregator> eventAggregator, Lazy<IUndoRedoManager> undoRedoManager)
            : base(fittingSessionId, availableSides, selectedCategory, selectedTopic, selectedComplaint, fineTuningAssistantManager, undoRedoManager, eventAggregator)
        {
            this.solutions = solutions;
            this.isSolutionCombinedWithOtherSolution = isSolutionCombinedWithOtherSolution;
        }

        public override FineTuningAssistantSolutionUIData CreateSolution()
        {
            var hierarchicalSolutions = new Sideable<HierarchicalUIData>();

            // Sides whose solution is null are skipped and get no entry in SolutionContent.
            foreach (var side in solutions.StrictSides())
            {
                if (solutions.Value(side) != null)
                {
                    HierarchicalUIData solutionContent = new HierarchicalUIData
                    {
                        Id = solutions.Value(side)!.Id
                    };
                    // The template depends on how many text ids that side has. With two or more,
                    // every item uses "DottedTemplate"; with exactly one, the item uses
                    // "DefaultTemplate". Each item's label key comes from GetSolutionLabelKey for
                    // its own text id.
                    solutionContent.Items.AddRange(solutions.Value(side)?.TextIds.Select(textId => new UIDataItem()
                    {
                        Id = solutions.Value(side)?.TextIds.Length > 1 ? "DottedTemplate" : "DefaultTemplate",
                        LabelKey = GetSolutionLabelKey(textId.TextId)
                    }));
                    hierarchicalSolutions.Assign(side, solutionContent);
                }
            }

            return new FineTuningAssistantSuggestionSolutionUIData
            {
                SolutionContent = hierarchicalSolutions,
                IsSolutionCombinedWithOtherType = isSolutionCombinedWithOtherSolution,
                Priority = solutions.Left?.Priority ?? solutions.Right?.Priority
            };
        }
    }
}
