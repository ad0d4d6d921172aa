/*
 * Combines simple trimmer validators, each paired with the action type it checks, into one verdict
 * for an aggregate action. Validate takes the matching sub-action for each pair from the
 * aggregate. It folds the results with OR when the rule is "Any" and with AND otherwise. The same
 * object yields unavailable text ids for its alias and indices. It also reports whether all
 * members are AlwaysFalseValidator, which ActionValidationEngine uses to mark a solution
 * unavailable.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal class SimpleTrimmerAggregateActionValidation : IAggregateActionValidation
    {
        private const string ValidationRuleAny = "Any";

        private readonly string trimmerAlias;

        /// <summary>
        /// May be null, in which case GetUnavailableTextIds yields nothing.
        /// </summary>
        private readonly IEnumerable<int> unavailableTrimmerIndices;

        private readonly bool useOrOperator;

        private readonly IList<(IActionValidation, Type)> simpleTrimmerActionValidations;

        internal SimpleTrimmerAggregateActionValidation(string validationRule, string trimmerAlias, IEnumerable<int> unavailableTrimmerIndices)
        {
            this.trimmerAlias = trimmerAlias;
            this.unavailableTrimmerIndices = unavailableTrimmerIndices;

            // A rule that is null, empty or anything other than "Any" (compared ignoring case)
            // selects AND.
            useOrOperator = false;
            if (!string.IsNullOrEmpty(validationRule))
            {
                useOrOperator = validationRule.Equals(ValidationRuleAny, System.StringComparison.InvariantCultureIgnoreCase);
            }

            simpleTrimmerActionValidations = new List<(IActionValidation, Type)>();
        }

        public bool Validate(FineTuningAssistantAction fineTuningAssistantAction)
        {
            if (fineTuningAssistantAction is FineTuningAssistantAggregateTrimmerAction aggregateAction)
            {
                // The seed is the neutral value of the fold: true for AND and false for OR. With
                // no members, AND returns true and OR returns false. Every member is evaluated,
                // because the compound operators do not short-circuit.
                bool isValid = !this.useOrOperator;

                foreach (var validationEntry in simpleTrimmerActionValidations)
                {
                    var aggregatedAction = aggregateAction.GetAggregatedAction(validationEntry.Item2);

                    if (this.useOrOperator)
                    {
                        isValid |= validationEntry.Item1.Validate(aggregatedAction);
                    }
                    else
                    {
                        isValid &= validationEntry.Item1.Validate(aggregatedAction);
                    }
                }

                return isValid;
            }
            else
            {
                throw new ArgumentException($"argument must be of type {nameof(FineTuningAssistantAggregateTrimmerAction)}", nameof(fineTuningAssistantAction));
            }
        }

        public void AddValidator(IActionValidation validator, Type actionType)
        {
            this.simpleTrimmerActionValidations.Add(new (validator, actionType));
        }

        public IEnumerable<string> GetUnavailableTextIds(IFineTuningAssistantDataAccessor fineTuningAssistantDataAccessor)
        {
            if (this.unavailableTrimmerIndices != null)
            {
                foreach (var trimmerIndex in this.unavailableTrimmerIndices)
                {
                    // Indices that have no text id are skipped, and the lookup always uses the
                    // Default data source. Being an iterator, the method calls the accessor only
                    // while the result is enumerated.
                    if (fineTuningAssistantDataAccessor.TryGetUnavailableTextId(this.trimmerAlias, trimmerIndex, out string textId, FineTuningAssistantDataSource.Default))
                    {
                        yield return textId;
                    }
                }
            }
        }

        public bool AreAllFalseValidators()
        {
            // An empty member list returns true, because All is vacuously true, so a memberless
            // aggregate counts as unavailable.
            return this.simpleTrimmerActionValidations.All(s => s.Item1 is AlwaysFalseValidator);
        }
    }
}
