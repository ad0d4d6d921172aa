/*
 * Builds the per-side dictionaries, keyed by action type, that ActionValidationEngine uses to
 * validate one session. CreateActionValidators resolves the session's trimmer locator sets and
 * first makes gain and MPO validators from matrix trimmers. It then makes simple or aggregate
 * validators for each noise-suppression locator set, sharing one trimmer cache so identical
 * locator lists query the trimmer engine once. Each set registers under its TypeToValidate, on the
 * trimmer's own side or on both sides for common trimmers. Sets with nothing usable register
 * AlwaysFalseValidator so their solutions show as unavailable.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    [Export(typeof(ValidatorFactory), IsSingleton = true)]
    internal class ValidatorFactory
    {
        private readonly ITrimmerLocatorService trimmerLocatorService;

        private readonly ITrimmerEngine trimmerEngine;

        [ImportingConstructor]
        internal ValidatorFactory(ITrimmerEngine trimmerEngine, ITrimmerLocatorService trimmerLocatorService)
        {
            this.trimmerLocatorService = trimmerLocatorService;
            this.trimmerEngine = trimmerEngine;
        }

        internal Sideable<IDictionary<Type, IActionValidation>> CreateActionValidators(SessionData sessionData)
        {
            // The cache lives for this one call and is keyed by the concatenated locator strings.
            // Matrix trimmers do not use it.
            IDictionary<string, Trimmer[]> trimmerCache = new Dictionary<string, Trimmer[]>();

            var trimmerLocators = this.trimmerLocatorService.ResolveTrimmerLocators(sessionData);

            // Both sides get a dictionary up front, so later Adds always have a target. A side
            // that receives no trimmers stays empty, and ActionValidationEngine then leaves that
            // side's solutions untouched.
            Sideable<IDictionary<Type, IActionValidation>> validators = new Sideable<IDictionary<Type, IActionValidation>>()
            {
                Left = new Dictionary<Type, IActionValidation>(),
                Right = new Dictionary<Type, IActionValidation>(),
            };

            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);

            // These two sets must be non-null, because the matrix path reads TrimmerLocator
            // without a null check. The simple sets below may be null.
            this.CreateMatrixTrimmerValidators(trimmerLocators.GainTrimmerLocators, trimmerParameter, validators);
            this.CreateMatrixTrimmerValidators(trimmerLocators.MpoTrimmerLocators, trimmerParameter, validators);

            // Order matters when several sets share a TypeToValidate. A plain Add for a type
            // already present throws. The aggregate path reuses the existing entry, and the
            // always-false path keeps it.
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.TransientNoiseReductionTrimmerLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionComplexAndTargetLossLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionAndOmniDirectionalityLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionComplexTransitionAndTargetLossLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionAndTransitionLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionComplexAndTransitionLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionComplexLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionSimpleLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionSimpleAndTargetLossLocators, trimmerParameter, validators);
            this.CreateSimpleTrimmerValidators(trimmerCache, trimmerLocators.NoiseSuppressionSimpleAndComplexLocators, trimmerParameter, validators);

            return validators;
        }

        private void CreateSimpleTrimmerValidators(IDictionary<string, Trimmer[]> trimmerCache, FineTuningAssistantTrimmerLocatorSet priorityLocators, TrimmerParameter trimmerParameter, Sideable<IDictionary<Type, IActionValidation>> result)
        {
            // A missing set registers nothing, so actions of its type get no validator and end up
            // disabled but not marked unavailable.
            if (priorityLocators == null)
            {
                return;
            }

            // The set is unusable when it has no locator list or when every locator index is
            // listed as unavailable. Example: locator indices 0 and 1 with unavailable {0, 1}
            // leave nothing after Except, so both sides get AlwaysFalseValidator. Each
            // TrimmerIndex must parse as an int, or int.Parse throws.
            if (priorityLocators.TrimmerLocator == null || !priorityLocators.TrimmerLocator.Select(t => int.Parse(t.TrimmerIndex)).Except(priorityLocators.UnavailableTrimmerIndices).Any())
            {
                AddAlwaysFalseValidators(priorityLocators, result);
                return;
            }

            // Creates one aggregate per side and type on first use, carrying this set's rule,
            // alias and unavailable indices, then appends the member together with the locator's
            // ActionType. If the existing entry is not an aggregate, for instance an
            // AlwaysFalseValidator added earlier, the null-conditional call drops the member.
            void AddSimpleValidatorToAggregatedValidator(StrictSide side, Type type, IActionValidation validator, ActionLocators locators)
            {
                if (!result.Value(side).ContainsKey(type))
                {
                    result.Value(side).Add(type, new SimpleTrimmerAggregateActionValidation(priorityLocators.ValidationRule, priorityLocators.TrimmerAlias, priorityLocators.UnavailableTrimmerIndices));
                }
                (result.Value(side)[type] as IAggregateActionValidation)?.AddValidator(validator, locators.ActionType);
            }
            foreach (var locators in priorityLocators.TrimmerLocator)
            {
                // The signature is the locator strings joined with no separator. Aggregate without
                // a seed throws on an empty locator list.
                var locatorsSignature = locators.TrimmerLocator.
                    Select(t => t.ToString()).
                    Aggregate((tl1, tl2) => tl1 + tl2);

                if (!trimmerCache.TryGetValue(locatorsSignature, out var trimmers))
                {
                    // A null result is not cached, so a later set with the same signature asks the
                    // engine again. The locator is skipped.
                    trimmers = this.trimmerEngine.GetTrimmers(trimmerParameter, locators.TrimmerLocator);
                    if (trimmers == null)
                    {
                        continue;
                    }
                    trimmerCache[locatorsSignature] = trimmers;
                }

                // Every returned trimmer gets its own validator. For a one-value trimmer that
                // validator is AlwaysFalseValidator.
                foreach (var trimmer in trimmers)
                {
                    var simpleValidator = CreateSimpleActionValidator(trimmer, priorityLocators);
                    var actionType = priorityLocators.TypeToValidate;
                    // Side-scoped trimmers register only on their own side and are ignored when
                    // Side has no value. Common trimmers register the same validator instance on
                    // both sides, and any other scope registers nothing.
                    if (trimmer.Locator.Scope == SystemPart.Sides)
                    {
                        if (trimmer.Locator.Side.HasValue)
                        {
                            if (IsAggregateAction(priorityLocators))
                            {
                                AddSimpleValidatorToAggregatedValidator(trimmer.Locator.Side.Value, actionType, simpleValidator, locators);
                            }
                            else
                            {
                                // A plain Add throws if this side already holds a validator for
                                // the type. A non-aggregate set can therefore contribute only one
                                // trimmer per side.
                                result.Value(trimmer.Locator.Side.Value).Add(actionType, simpleValidator);
                            }
                        }
                    }
                    else if (trimmer.Locator.Scope == SystemPart.Common)
                    {
                        foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                        {
                            if (IsAggregateAction(priorityLocators))
                            {
                                AddSimpleValidatorToAggregatedValidator(side, actionType, simpleValidator, locators);
                            }
                            else
                            {
                                // The same instance goes into both dictionaries. A second common
                                // trimmer for this type makes Add throw on the left side first.
                                result.Value(side).Add(actionType, simpleValidator);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds AlwaysFalseValidator on each side only where that side has no validator for the
        /// type yet, so a validator registered earlier wins.
        /// </summary>
        private static void AddAlwaysFalseValidators(FineTuningAssistantTrimmerLocatorSet priorityLocators, Sideable<IDictionary<Type, IActionValidation>> result)
        {
            if (!result.Value(StrictSide.Left).ContainsKey(priorityLocators.TypeToValidate))
            {
                result.Value(StrictSide.Left).Add(priorityLocators.TypeToValidate, new AlwaysFalseValidator());
            }

            if (!result.Value(StrictSide.Right).ContainsKey(priorityLocators.TypeToValidate))
            {
                result.Value(StrictSide.Right).Add(priorityLocators.TypeToValidate, new AlwaysFalseValidator());
            }
        }

        /// <summary>
        /// True when TypeToValidate is FineTuningAssistantAggregateTrimmerAction or derives from
        /// it.
        /// </summary>
        private static bool IsAggregateAction(FineTuningAssistantTrimmerLocatorSet priorityLocators)
        {
            return typeof(FineTuningAssistantAggregateTrimmerAction).IsAssignableFrom(priorityLocators.TypeToValidate);
        }

        /// <summary>
        /// Uses the first locator, in list order, for which the engine returns matrix trimmers,
        /// then stops, so later locators act only as fallbacks. If no locator returns trimmers,
        /// nothing is registered. Trimmers without a side are skipped, and two trimmers on the same
        /// side make Add throw.
        /// </summary>
        private void CreateMatrixTrimmerValidators(FineTuningAssistantTrimmerLocatorSet priorityLocators, TrimmerParameter trimmerParameter, Sideable<IDictionary<Type, IActionValidation>> result)
        {
            foreach (var trimmerLocator in priorityLocators.TrimmerLocator)
            {
                var trimmers = this.trimmerEngine.GetMatrixTrimmers(trimmerParameter, trimmerLocator.TrimmerLocator);

                if (trimmers != null)
                {
                    foreach (var trimmer in trimmers)
                    {
                        if (trimmer.Locator.Side.HasValue)
                        {
                            var validator = CreateGainMpoValidator(trimmer, priorityLocators);
                            var actionType = priorityLocators.TypeToValidate;

                            result.Value(trimmer.Locator.Side.Value).Add(actionType, validator);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Accepts only types assignable to FineTuningAssistantSimpleTrimmerAction. A trimmer with
        /// exactly one possible value can never move, so it gets AlwaysFalseValidator, which also
        /// lets ActionValidationEngine mark the solution unavailable. Any other type throws
        /// InvalidOperationException with ValidateActionType in the message.
        /// </summary>
        private static IActionValidation CreateSimpleActionValidator(Trimmer trimmerLimit, FineTuningAssistantTrimmerLocatorSet priorityTrimmerConfiguration)
        {
            IActionValidation validator;

            if (typeof(FineTuningAssistantSimpleTrimmerAction).IsAssignableFrom(priorityTrimmerConfiguration.TypeToValidate))
            {
                if (trimmerLimit.PossibleValues.Length == 1)
                {
                    validator = new AlwaysFalseValidator();
                }
                else
                {
                    validator = new SimpleTrimmerActionValidation(
                    trimmerLimit.Value,
                    trimmerLimit.PossibleValues,
                    trimmerLimit.DisabledValues,
                    trimmerLimit.IsReadOnly);
                }
            }
            else
            {
                throw new InvalidOperationException("Simple trimmer action not supported " + priorityTrimmerConfiguration.ValidateActionType);
            }

            return validator;
        }

        /// <summary>
        /// Chooses the check by exact TypeToValidate. Gain keeps the full band-by-channel matrices,
        /// while MPO keeps only the first row of value, max and min, giving one value per channel.
        /// Any other type throws InvalidOperationException.
        /// </summary>
        private static IActionValidation CreateGainMpoValidator(MatrixTrimmer matrixTrimmerLimit, FineTuningAssistantTrimmerLocatorSet priorityTrimmerConfiguration)
        {
            if (priorityTrimmerConfiguration.TypeToValidate == typeof(FineTuningAssistantGainTrimmerAction))
            {
                return new GainTrimmerValidation(
                matrixTrimmerLimit.IsReadOnly,
                matrixTrimmerLimit.Value,
                matrixTrimmerLimit.MaxLimit,
                matrixTrimmerLimit.MinLimit);
            }
            else if (priorityTrimmerConfiguration.TypeToValidate == typeof(FineTuningAssistantMpoTrimmerAction))
            {
                return new MpoTrimmerValidation(
                matrixTrimmerLimit.IsReadOnly,
                matrixTrimmerLimit.Value.First(),
                matrixTrimmerLimit.MaxLimit.First(),
                matrixTrimmerLimit.MinLimit.First());
            }
            else
            {
                throw new InvalidOperationException("Matrix trimmer action not supported " + priorityTrimmerConfiguration.ValidateActionType);
            }
        }
    }
}
