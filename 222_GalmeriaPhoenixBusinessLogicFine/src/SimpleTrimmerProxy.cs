/*
 * Runs string-valued fine-tuning assistant actions, such as noise suppression and transient noise
 * reduction, against the session's trimmers, and reports their current and target values. Both
 * entry points resolve the session's trimmer locators and choose a locator set by the action's
 * runtime type. They then query the trimmer engine for each action locator in that set. A locator
 * yields either one whole-system trimmer, treated as both sides at once, or per-side trimmers.
 * GetOffsetValues computes the target value for both reporting and execution, so the two agree.
 * Executed changes are written into SessionData and reported as a string-actions usage event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

[Export(typeof(SimpleTrimmerProxy), IsSingleton = true)]
internal class SimpleTrimmerProxy
{
    private readonly ITrimmerLocatorService trimmerLocatorService;
    private readonly ITrimmerEngine trimmerEngine;
    private readonly IApplicationUsageLogging usageLogging;

    [ImportingConstructor]
    public SimpleTrimmerProxy(ITrimmerLocatorService trimmerLocatorService,
        ITrimmerEngine trimmerEngine,
        IApplicationUsageLogging usageLogging)
    {
        this.trimmerLocatorService = trimmerLocatorService;
        this.trimmerEngine = trimmerEngine;
        this.usageLogging = usageLogging;
    }

    /// <summary>
    /// Locator resolution and the action-type check run immediately. The private overload is an
    /// iterator, though, so no trimmer is changed, the session is not updated and nothing is logged
    /// until the caller enumerates the result.
    /// </summary>
    internal IEnumerable<TrimmerActionResult> ExecuteSimpleTrimmerAction(
        FineTuningAssistantSimpleTrimmerAction fineTuningAssistantAction,
        FineTuningAssistantPath fineTuningAssistantPath,
        StrictSide[] sides,
        SessionData sessionData)
    {
        var trimmerLocators = trimmerLocatorService.ResolveTrimmerLocators(sessionData);
        var trimmerLocatorSet = GetTrimmerLocators(fineTuningAssistantAction, trimmerLocators);
        return ExecuteSimpleTrimmerAction(
            trimmerLocatorSet,
            fineTuningAssistantAction,
            fineTuningAssistantPath,
            sides,
            sessionData);
    }
    
    /// <summary>
    /// Yields one entry per action locator in the chosen set, in order, and null for a locator
    /// whose trimmers are missing or empty. A set without a locator list yields a single null.
    /// Nothing is executed here; only current and target values are reported.
    /// </summary>
    public IEnumerable<SimpleActionInformation?> GetSimpleActionInformation(
        FineTuningAssistantSimpleTrimmerAction fineTuningAssistantAction,
        SessionData sessionData)
    {
        var trimmerLocators = trimmerLocatorService.ResolveTrimmerLocators(sessionData);
        var priorityLocators = GetTrimmerLocators(fineTuningAssistantAction, trimmerLocators);
        if (priorityLocators.TrimmerLocator is null)
        {
            yield return null;
            yield break;
        }

        if (priorityLocators.TrimmerLocator is not null)
        {
            foreach (var actionLocators in priorityLocators.TrimmerLocator)
            {
                var parameter = new TrimmerParameter(sessionData);
                var trimmers = trimmerEngine.GetTrimmers(parameter, actionLocators.TrimmerLocator);

                if (trimmers is null || !trimmers.Any())
                {
                    yield return null;
                    continue;
                }
                
                SimpleActionInformation? simpleActionInformation;

                // A whole-system trimmer has one value, so that value is mirrored to both Left and
                // Right.
                if (IsWholeSystem(trimmers))
                {
                    var trimmer = trimmers.Single();
                    var (possibleValues, toValue) = 
                        GetOffsetValues(actionLocators, fineTuningAssistantAction, trimmer);
                    
                    var currentValue = new Sideable<string>
                    {
                        Left = trimmer.Value,
                        Right = trimmer.Value
                    };

                    var toValueSideable = new Sideable<string>
                    {
                        Left = toValue,
                        Right = toValue,
                    };

                    var possibleValuesSideable = new Sideable<string[]>
                    {
                        Left = possibleValues,
                        Right = possibleValues
                    };

                    var isReadOnly = new Sideable<bool>
                    {
                        Left = trimmer.IsReadOnly,
                        Right = trimmer.IsReadOnly
                    };

                    simpleActionInformation = new SimpleActionInformation
                    {
                        TrimmerName = trimmer.Locator.Name,
                        CurrentValue = currentValue,
                        ToValue = toValueSideable,
                        PossibleValues = possibleValuesSideable,
                        IsReadOnly = isReadOnly
                    };
                }
                else
                {
                    // Per-side trimmers are merged into one object through Assign. Trimmers
                    // without a Side are skipped, so a side with no trimmer is never assigned.
                    simpleActionInformation = new SimpleActionInformation();
                    foreach (var trimmer in trimmers)
                    {
                        var (possibleValues, toValue) = GetOffsetValues(actionLocators,
                            fineTuningAssistantAction, trimmer);
                     
                        if (trimmer.Locator.Side != null)
                        {
                            simpleActionInformation.Assign(
                                trimmer.Locator.Side!.Value, 
                                trimmer.Locator.Name,
                                trimmer.Value,
                                toValue,
                                possibleValues,
                                trimmer.IsReadOnly);
                        }
                    }
                }

                yield return simpleActionInformation;
            }
        }
    }

    /// <summary>
    /// For each action locator, every trimmer not at its limit is moved to the offset target value,
    /// one engine call per trimmer, and each result is yielded as it is produced. Sides are
    /// consulted only in per-side mode; a whole-system trimmer is changed once, whatever sides
    /// contains.
    /// </summary>
    private IEnumerable<TrimmerActionResult> ExecuteSimpleTrimmerAction(
        FineTuningAssistantTrimmerLocatorSet priorityLocators,
        FineTuningAssistantSimpleTrimmerAction fineTuningAssistantAction,
        FineTuningAssistantPath fineTuningAssistantPath,
        StrictSide[] sides,
        SessionData sessionData)
    {

        List<TrimmerAction> trimmerActions = new();

        foreach (var actionLocators in priorityLocators.TrimmerLocator)
        {
            var parameter = new TrimmerParameter(sessionData);
            var trimmers = trimmerEngine.GetTrimmers(parameter, actionLocators.TrimmerLocator);

            if (trimmers is not null)
            {
                (TrimmerActionResult actionResult, TrimmerAction[] trimmerAction) trimmerActionResult = default;

                if (IsWholeSystem(trimmers))
                {
                    // IsWholeSystem has already checked that Count is 1, so Single returns that
                    // trimmer.
                    var trimmer = trimmers.Single();
                    
                    // A trimmer that IsValueAtLimit reports as at its limit, given its possible
                    // and disabled values, is skipped and produces no result.
                    if (!fineTuningAssistantAction.IsValueAtLimit(actionLocators, trimmer.Value,
                            trimmer.PossibleValues, trimmer.DisabledValues))
                    {
                        var (_, targetValue) = GetOffsetValues(actionLocators, fineTuningAssistantAction, trimmer);
                        trimmerActionResult = ExecuteTrimmer(targetValue, parameter, new[] { trimmer.Locator });
                        trimmerActions.AddRange(trimmerActionResult.trimmerAction);
                        yield return trimmerActionResult.actionResult;
                    }
                }
                else
                {
                    foreach (var side in sides)
                    {
                        // SingleOrDefault throws if two trimmers share a side. A requested side
                        // with no trimmer is skipped.
                        var trimmer = trimmers.SingleOrDefault(trimmer => trimmer.Locator.Side == side);

                        if (trimmer != null)
                        {
                            if (!fineTuningAssistantAction.IsValueAtLimit(actionLocators, trimmer.Value,
                                    trimmer.PossibleValues, trimmer.DisabledValues))
                            {
                                var (_, targetValue) = GetOffsetValues(actionLocators, fineTuningAssistantAction,
                                    trimmer);
                                trimmerActionResult = ExecuteTrimmer(targetValue, parameter, new[] { trimmer.Locator });
                                trimmerActions.AddRange(trimmerActionResult.trimmerAction);
                                yield return trimmerActionResult.actionResult;
                            }
                        }
                    }
                }

                // This holds only the last executed trimmer of this locator. For example, with
                // sides [Left, Right] and both executed, Right's configuration is the one written
                // to the session.
                var (actionResult, trimmerAction) = trimmerActionResult;
                if (actionResult is not null || trimmerAction is not null)
                {
                    sessionData.HISystemConfiguration = actionResult!.HISystemConfiguration;
                    sessionData.IsSaved = false;
                }
            }
        }

        // Runs only after the caller has enumerated every result, so stopping early or an
        // exception skips the event. All actions from all locators are sent together in this one
        // event.
        if (usageLogging.IsInitialized && trimmerActions.Any())
        {
            usageLogging.TrackEvent(new FineTuningAssistantManagerSolutionStringActionsEvent(sessionData.SessionId,
                fineTuningAssistantPath, trimmerActions
                    .Select(x => FineTuningAssistantUtility.ConvertToUsageLoggingAction(x))
                    .ToArray()));
        }
    }
    
    /// <summary>
    /// Maps the action's runtime type to a locator set, and maps aggregate actions further by their
    /// ActionType string. An unknown ActionType, or any other subclass, throws ArgumentException.
    /// </summary>
    private static FineTuningAssistantTrimmerLocatorSet GetTrimmerLocators(
        FineTuningAssistantSimpleTrimmerAction fineTuningAssistantAction, TrimmerLocators trimmerLocatorConfigurations)
    {
        return fineTuningAssistantAction switch
        {
            FineTuningAssistantNoiseAttenuationSimpleAction => trimmerLocatorConfigurations.NoiseSuppressionSimpleLocators,
            FineTuningAssistantNoiseAttenuationComplexAction => trimmerLocatorConfigurations.NoiseSuppressionComplexLocators,
            FineTuningAssistantTransientNoiseReductionAction => trimmerLocatorConfigurations.TransientNoiseReductionTrimmerLocators,
            FineTuningAssistantAggregateTrimmerAction aggregateAction => aggregateAction.ActionType switch
                {
                    "NoiseSuppressionSimpleAndComplex" => trimmerLocatorConfigurations.NoiseSuppressionSimpleAndComplexLocators,
                    "NoiseSuppressionAndTransition" => trimmerLocatorConfigurations.NoiseSuppressionAndTransitionLocators,
                    "NoiseSuppressionComplexAndTransition" => trimmerLocatorConfigurations.NoiseSuppressionComplexAndTransitionLocators,
                    "NoiseSuppressionComplexTransitionAndTargetLoss" => trimmerLocatorConfigurations.NoiseSuppressionComplexTransitionAndTargetLossLocators,
                    "NoiseSuppressionAndOmniDirectionality" => trimmerLocatorConfigurations.NoiseSuppressionAndOmniDirectionalityLocators,
                    "NoiseSuppressionComplexAndTargetLoss" => trimmerLocatorConfigurations.NoiseSuppressionComplexAndTargetLossLocators,
                    "NoiseSuppressionSimpleAndTargetLoss" => trimmerLocatorConfigurations.NoiseSuppressionSimpleAndTargetLossLocators,
                    _ => throw new ArgumentException("Aggregate trimmer not valid")
                },
            _ => throw new ArgumentException("Must be a specialization of FineTuningAssistantSimpleTrimmerAction",
                nameof(fineTuningAssistantAction))
        };
    }

    /// <summary>
    /// True only for exactly one trimmer scoped to Both. A single trimmer with any other scope goes
    /// down the per-side path.
    /// </summary>
    private static bool IsWholeSystem(IReadOnlyCollection<Trimmer> trimmers)
    {
        return trimmers.Count == 1 && trimmers.Single().Locator.Scope == SystemPart.Both;
    }
    
    /// <summary>
    /// For an aggregate action, the sub-action matching this locator's ActionType supplies the step
    /// rules, so each locator in an aggregate set uses its own sub-action. Returns the sorted
    /// possible values and the target computed from the current value, those sorted values and the
    /// disabled values.
    /// </summary>
    private static (string[], string) GetOffsetValues(ActionLocators actionLocators, 
        FineTuningAssistantSimpleTrimmerAction fineTuningAssistantAction, 
        Trimmer systemWideTrimmer)
    {
        var actionSteps = fineTuningAssistantAction;
        if (fineTuningAssistantAction is FineTuningAssistantAggregateTrimmerAction aggregateAction)
        {
            actionSteps = aggregateAction.GetAggregatedAction(actionLocators.ActionType);
        }

        var possibleValues =
            actionSteps.GetSortedPossibleValues(systemWideTrimmer.PossibleValues);
        var toValue =
            actionSteps.CalculateTrimmerOffset(systemWideTrimmer.Value,
                possibleValues, systemWideTrimmer.DisabledValues);

        return (possibleValues, toValue);
    }

    /// <summary>
    /// Builds one action per locator, all with the same value, and runs them in a single engine
    /// call. The actions are returned alongside the result so the caller can collect them for usage
    /// logging; callers here pass one locator.
    /// </summary>
    private (TrimmerActionResult, TrimmerAction[]) ExecuteTrimmer(
        string trimmerValue,
        TrimmerParameter trimmerParameter,
        TrimmerLocator[] locators)
    {
        var trimmerActions = locators
            .Select(locator => new TrimmerAction
            {
                Locator = locator,
                Value = trimmerValue
            }).ToArray();

        return (trimmerEngine.Execute(trimmerParameter, trimmerActions), trimmerActions);
    }
}
