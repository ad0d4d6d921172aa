/*
 * Applies a gain or MPO delta matrix from a fine-tuning assistant action to the session's system
 * configuration through the trimmer engine. Both entry points resolve the session's trimmer
 * locators, pick the gain or MPO locator set, and pass it to Execute. Execute finds matrix
 * trimmers for the requested sides, scales the delta and runs the engine. It then writes the
 * resulting HISystemConfiguration back into SessionData and marks it unsaved. When actions were
 * built and logging is initialized, a matrix-actions usage event is tracked. The exported
 * singleton holds only the injected services and keeps no per-session state.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

[Export(typeof(MatrixTrimmerProxy), IsSingleton = true)]
internal class MatrixTrimmerProxy
{
    private readonly ITrimmerLocatorService trimmerLocatorService;
    private readonly ITrimmerEngine trimmerEngine;
    private readonly IApplicationUsageLogging usageLogging;

    [ImportingConstructor]
    internal MatrixTrimmerProxy(
        ITrimmerLocatorService trimmerLocatorService,
        ITrimmerEngine trimmerEngine, 
        IApplicationUsageLogging usageLogging)
    {
        this.trimmerLocatorService = trimmerLocatorService;
        this.trimmerEngine = trimmerEngine;
        this.usageLogging = usageLogging;
    }

    internal IEnumerable<TrimmerActionResult> ExecuteGainTrimmerAction(
        FineTuningAssistantGainTrimmerAction fineTuningAssistantAction,
        FineTuningAssistantPath fineTuningAssistantPath,
        StrictSide[] sides,
        SessionData sessionData)
    {
        var trimmerLocators = trimmerLocatorService.ResolveTrimmerLocators(sessionData);
        return Execute(trimmerLocators.GainTrimmerLocators, sessionData, fineTuningAssistantPath, sides,
            fineTuningAssistantAction.DeltaGain);
    }

    /// <summary>
    /// DeltaMpo is a single row, so it is wrapped into a one-row matrix to share the matrix path
    /// with gain; for example, [2, 4] becomes [[2, 4]].
    /// </summary>
    internal IEnumerable<TrimmerActionResult> ExecuteMpoTrimmerAction(
        FineTuningAssistantMpoTrimmerAction fineTuningAssistantAction,
        FineTuningAssistantPath fineTuningAssistantPath,
        StrictSide[] sides,
        SessionData sessionData)
    {
        var trimmerLocators = trimmerLocatorService.ResolveTrimmerLocators(sessionData);
        return Execute(trimmerLocators.MpoTrimmerLocators, sessionData, fineTuningAssistantPath, sides,
            new[] { fineTuningAssistantAction.DeltaMpo });
    }

    /// <summary>
    /// When no matrix trimmer is found, this returns an empty sequence and leaves sessionData
    /// untouched. Otherwise it returns exactly one result, whose configuration replaces the
    /// session's and clears IsSaved.
    /// </summary>
    private IEnumerable<TrimmerActionResult> Execute(
        FineTuningAssistantTrimmerLocatorSet priorityTrimmerConfigurations,
        SessionData sessionData,
        FineTuningAssistantPath fineTuningAssistantPath,
        StrictSide[] sides,
        double[][] delta)
    {
        var possibleMatrixTrimmers = GetMatrixTrimmer(priorityTrimmerConfigurations, sessionData, sides);
        if (possibleMatrixTrimmers is null)
            return Enumerable.Empty<TrimmerActionResult>();
        var trimmerActionResult = ExecuteMatrixTrimmer(sessionData.SessionId, delta, fineTuningAssistantPath,
            possibleMatrixTrimmers!,
            new TrimmerParameter(sessionData));

        sessionData.HISystemConfiguration = trimmerActionResult.HISystemConfiguration;
        sessionData.IsSaved = false;

        return new[] { trimmerActionResult };
    }

    /// <summary>
    /// Walks the locator sets in priority order and returns the first non-null engine answer. Only
    /// sets in which every locator has Scope None are tried, and only locators carrying a Side in
    /// the requested sides are passed on. All is true for an empty set, so such a set is tried with
    /// no locators.
    /// </summary>
    private IEnumerable<MatrixTrimmer>? GetMatrixTrimmer(FineTuningAssistantTrimmerLocatorSet priorityLocators,
        SessionData sessionData, IList<StrictSide> sides)
    {
        var parameter = new TrimmerParameter(sessionData);

        foreach (var locator in priorityLocators.TrimmerLocator)
        {
            if (locator.TrimmerLocator.All(locator => locator.Scope == SystemPart.None))
            {
                var sideTrimmers = locator.TrimmerLocator.Where(l => l.Side.HasValue && sides.Contains(l.Side!.Value));
                var trimmers = trimmerEngine.GetMatrixTrimmers(parameter, sideTrimmers.ToArray());
                if (trimmers is not null)
                    return trimmers;
            }
        }
        // Null when no set matches; Execute then returns no results without calling
        // ExecuteMatrixTrimmer.
        return null;
    }

    private TrimmerActionResult ExecuteMatrixTrimmer(
        string sessionId,
        double[][] deltaIndB,
        FineTuningAssistantPath fineTuningAssistantPath,
        IEnumerable<MatrixTrimmer> trimmerParams,
        TrimmerParameter trimmerParameter)
    {
        var trimmerActions = new List<MatrixTrimmerAction>();
        var deltaMatrix = deltaIndB.Copy();
        // Converts each delta into multiples of the first trimmer's MinDelta; for example, 3.0
        // with MinDelta 1.5 becomes 2.0. Every action built below references this same scaled
        // array.
        deltaMatrix.ForEach((x, y) => deltaMatrix[x][y] /= trimmerParams.First().MinDelta);
        foreach (var trimmerParam in trimmerParams)
        {
            var action = new MatrixTrimmerAction
            {
                Frequencies = trimmerParam.Frequencies,
                CrossoverFrequencies = trimmerParam.CrossoverFrequencies,
                Levels = trimmerParam.Levels,
                Delta = deltaMatrix,
                Locator = trimmerParam.Locator
            };
            trimmerActions.Add(action);
        }

        // All actions go to the engine in one call, which yields the single result returned to
        // Execute.
        var result = trimmerEngine.Execute(trimmerParameter, trimmerActions.ToArray());

        // Logging is skipped when usage logging isn't initialized or no actions were built, and it
        // runs only after the engine call has returned.
        if (usageLogging.IsInitialized && trimmerActions.Any())
            usageLogging.TrackEvent(new FineTuningAssistantManagerSolutionMatrixActionsEvent(sessionId,
                fineTuningAssistantPath,
                trimmerActions.Select(x => FineTuningAssistantUtility.ConvertToUsageLoggingMatrixAction(x))
                    .ToArray()));

        return result;
    }
}
