/*
 * Singleton entry point for the fine-tuning assistant, holding only its injected dependencies. It
 * builds the complaint tree from the default data source: it runs the action validators for each
 * instrument side, prunes unavailable solutions and converts the result into categories. It
 * applies chosen solutions through the trimmer service proxy and reports the expected change for
 * one solution. Each call reads its data again from the accessor.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

[Export(typeof(FineTuningAssistantManager), IsSingleton = true)]
internal class FineTuningAssistantManager
{
    private readonly IFineTuningAssistantDataAccessor fineTuningAssistantDataAccessor;
    private readonly ValidatorFactory validatorFactory;
    private readonly IActionValidationEngine actionValidationEngine;
    private readonly ITrimmerServiceProxy trimmerServiceProxy;

    [ImportingConstructor]
    internal FineTuningAssistantManager(
        IFineTuningAssistantDataAccessor fineTuningAssistantDataAccessor,
        ValidatorFactory validatorFactory,
        IActionValidationEngine actionValidationEngine,
        ITrimmerServiceProxy trimmerServiceProxy)
    {
        this.fineTuningAssistantDataAccessor = fineTuningAssistantDataAccessor;
        this.validatorFactory = validatorFactory;
        this.actionValidationEngine = actionValidationEngine;
        this.trimmerServiceProxy = trimmerServiceProxy;
    }

    internal Category[] GetFineTuningTree(SessionData sessionData)
    {
        // A single data set is shared by all sides, so validation and pruning for each side work
        // in turn on the same objects.
        var defaultData = this.fineTuningAssistantDataAccessor.GetFineTuningData(sessionData, dataSource: FineTuningAssistantDataSource.Default);

        var validators = this.validatorFactory.CreateActionValidators(sessionData);

        foreach (var instrumentSide in sessionData.InstrumentSelection.StrictSides())
        {
            this.actionValidationEngine.Validate(
                data: defaultData,
                instrumentSide: instrumentSide,
                validatorsByActionType: validators);

            FineTuningAssistantUtility.RemoveUnavailableSolutions(
                fineTuningAssistantComplaints: defaultData,
                side: instrumentSide);
        }

        return FineTuningAssistantUtility.ConvertToCategory(defaultData);
    }

    public void ApplyFineTuning(SessionData sessionData, FineTuningAssistantPath fineTuningAssistantPath, Sideable<string> solutionIds)
    {
        // When both sides chose the same solution, it is applied once for both sides together. For
        // example, Left "S1" and Right "S1" give one call with sides Right and Left. Otherwise
        // each side from StrictSides gets its own call with its own id.
        if (solutionIds.HasBoth() && solutionIds.Right == solutionIds.Left)
        {
            this.ApplyFineTuning(sessionData, solutionIds.AsEnumerable().First(), fineTuningAssistantPath, StrictSide.Right, StrictSide.Left);
            return;
        }

        foreach (var side in solutionIds.StrictSides())
        {
            this.ApplyFineTuning(sessionData, solutionIds.Value(side), fineTuningAssistantPath, side);
        }
    }

    /// <summary>
    /// Looks up the action for the solution id in the default data and passes it to the utility
    /// together with every side it applies to.
    /// </summary>
    private void ApplyFineTuning(SessionData sessionData, string solutionId, FineTuningAssistantPath fineTuningAssistantPath, params StrictSide[] sides)
    {
        var action = this.fineTuningAssistantDataAccessor.GetSolutionAction(
            solutionId: solutionId,
            sessionData: sessionData,
            dataSource: FineTuningAssistantDataSource.Default);

        FineTuningAssistantUtility.ExecuteAction(
            action,
            sessionData,
            fineTuningAssistantPath,
            sides,
            this.trimmerServiceProxy);
    }

    /// <summary>
    /// Returns null when the solution has no action or when preparation yields none. Otherwise it
    /// returns the prepared action's GetDelta result, which throws for a plain base action.
    /// </summary>
    internal SolutionInformation GetSolutionInformation(SessionData sessionData, string solutionId)
    {
        var action = this.fineTuningAssistantDataAccessor.GetSolutionAction(
            solutionId: solutionId,
            sessionData: sessionData,
            dataSource: FineTuningAssistantDataSource.Default);

        var preparedAction
            = action is null
                ? null
                : FineTuningAssistantUtility.PrepareActionInformation(
                    fineTuningAssistantAction: action,
                    sessionData: sessionData,
                    trimmerProxy: this.trimmerServiceProxy);

        if (preparedAction is null)
        {
            return null;
        }

        return preparedAction.GetDelta();
    }
}
