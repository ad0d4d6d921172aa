/*
 * Chooses which solution creator handles a per-side Solution, based on its type string, and
 * returns the UI data that creator builds. Each instance is bound to one session, set of sides and
 * category/topic/complaint selection, which are passed in through the Factory delegate. The three
 * creators fill the remaining constructor parameters. Because of IsSingleton = false, each
 * resolution yields a fresh instance with its own context.
 */
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

[Export(typeof(FineTuningAssistantSolutionFactory), IsSingleton = false)]
public class FineTuningAssistantSolutionFactory
{
    private readonly string fittingSessionId;
    private readonly StrictSide[] availableSides;
    private readonly Category selectedCategory;
    private readonly Topic selectedTopic;
    private readonly Complaint selectedComplaint;
    private readonly IFineTuningAssistantSolutionCreator<MatrixSolutionViewModelFactory> matrixSolutionFactory;
    private readonly IFineTuningAssistantSolutionCreator<SuggestionSolutionViewModelFactory> suggestionSolutionFactory;
    private readonly IFineTuningAssistantSolutionCreator<TrimmerRangeViewModelFactoryBase> trimmerRangeViewModelFactory;

    [ImportingConstructor]
    public FineTuningAssistantSolutionFactory(
        string fittingSessionId,
        StrictSide[] availableSides,
        Category selectedCategory,
        Topic selectedTopic,
        Complaint selectedComplaint,
        IFineTuningAssistantSolutionCreator<MatrixSolutionViewModelFactory> matrixSolutionFactory,
        IFineTuningAssistantSolutionCreator<SuggestionSolutionViewModelFactory> suggestionSolutionFactory,
        IFineTuningAssistantSolutionCreator<TrimmerRangeViewModelFactoryBase> trimmerRangeViewModelFactory)
    {
        this.fittingSessionId = fittingSessionId;
        this.availableSides = availableSides;
        this.selectedCategory = selectedCategory;
        this.selectedTopic = selectedTopic;
        this.selectedComplaint = selectedComplaint;
        this.matrixSolutionFactory = matrixSolutionFactory;
        this.suggestionSolutionFactory = suggestionSolutionFactory;
        this.trimmerRangeViewModelFactory = trimmerRangeViewModelFactory;
    }

    public FineTuningAssistantSolutionUIData CreateSolution(
        Sideable<Solution> solution,
        bool isSolutionCombinedWithOtherSolution)
    {
        // The left side's type is used whenever it is present; the right side is consulted only if
        // Left or its Type is null. Both sides then go to the one creator that was chosen.
        string type = solution.Left?.Type ?? solution.Right?.Type;

        // The typed creator fields can be assigned to this variable because the creator interface
        // is covariant in its type parameter.
        IFineTuningAssistantSolutionCreator<IFineTuningAssistantSolution> solutionFactory;

        switch (type)
        {
            case "NoiseSuppressionComplexAndTargetLoss":
            case "NoiseSuppressionComplexAndTransition":
            case "NoiseSuppressionSimpleAndTargetLoss":
            case "NoiseSuppressionComplexTransitionAndTargetLoss":
            case "NoiseSuppressionAndOmniDirectionality":
            case "NoiseSuppressionAndTransition":
            case "NoiseReductionAttenuationInComplex":
            case "NoiseReductionAttenuationInSimple":
            case "TransientNoiseReduction":
            case "NoiseSuppressionSimpleAndComplex":
                solutionFactory = trimmerRangeViewModelFactory;
                break;
            case "GainTrimmer":
            case "MpoTrimmer":
                solutionFactory = matrixSolutionFactory;
                break;
            case "ReadOnly":
                solutionFactory = suggestionSolutionFactory;
                break;

            default:
                // An unknown type, or a null type when neither side has one, throws here with the
                // parameter name "solution".
                throw new ArgumentException(
                    "No factory found for solution not with type: " + type,
                    nameof(solution));
        }

        // Building takes two steps: Create returns a view-model factory seeded with the stored
        // context and the solution, and its CreateSolution then produces the UI data.
        return solutionFactory.Create(
            fittingSessionId,
            availableSides,
            selectedCategory,
            selectedTopic,
            selectedComplaint,
            solution,
            isSolutionCombinedWithOtherSolution).CreateSolution();
    }

    /// <summary>
    /// The delegate takes only the five context values; the three creator parameters of the
    /// constructor are not among them and are supplied separately when it is invoked.
    /// </summary>
    [ImportingFactory]
    public delegate FineTuningAssistantSolutionFactory Factory(
        string fittingSessionId,
        StrictSide[] availableSides,
        Category selectedCategory,
        Topic selectedTopic,
        Complaint selectedComplaint);
}
