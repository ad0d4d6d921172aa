/*
 * Sets each solution's enabled and unavailable state for one side by running the validator
 * registered for the runtime type of the solution's action. Validate picks the
 * FineTuningAssistantSolutionWithAction solutions whose Sides include the side. It looks up each
 * validator through GetActionValidator and writes the results into those solution objects in
 * place, then returns the same array. GetIsUnavailable flags a solution when its validator is an
 * AlwaysFalseValidator or an aggregate made only of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    [Export(typeof(IActionValidationEngine), IsSingleton = true)]
    internal class ActionValidationEngine : IActionValidationEngine
    {
        private readonly IFineTuningAssistantDataAccessor fineTuningAssistantDataAccessor;

        [ImportingConstructor]
        internal ActionValidationEngine(IFineTuningAssistantDataAccessor fineTuningAssistantDataAccessor)
        {
            this.fineTuningAssistantDataAccessor = fineTuningAssistantDataAccessor;
        }

        public FineTuningAssistantComplaint[] Validate(
            FineTuningAssistantComplaint[] complaints,
            StrictSide side,
            Sideable<IDictionary<Type, IActionValidation>> validators)
        {
            // Solutions with null Sides are skipped. The query is lazy and is enumerated once by
            // the loop below.
            var actions = complaints.SelectMany(c => c.Solutions.OfType<FineTuningAssistantSolutionWithAction>().Where(s => s.Sides != null && s.Sides.Contains(side)));

            foreach (var solutionWithAction in actions)
            {
                var action = solutionWithAction.Action;

                // An empty dictionary for the side leaves every solution untouched, so earlier
                // IsEnabled and IsUnavailable values stay as they were.
                if (validators.Value(side).Any())
                {
                    var validator = GetActionValidator(validators, side, action.GetType());
                    // A missing validator disables the action. GetIsUnavailable(null) returns
                    // false, so such an action is disabled but not marked unavailable.
                    bool isValid = validator == null ? false : validator.Validate(action);
                    solutionWithAction.IsEnabled.Assign(side, isValid);
                    solutionWithAction.IsUnavailable.Assign(side, GetIsUnavailable(validator));
                    solutionWithAction.UnavailableTextIds = FineTuningAssistantUtility.GetUnavailableTextIds(solutionWithAction, this.fineTuningAssistantDataAccessor, validator).ToArray();
                }

            }
            return complaints;
        }
        
        /// <summary>
        /// A solution is unavailable only when its validator can never succeed: either a bare
        /// AlwaysFalseValidator, or an aggregate whose every member is one.
        /// </summary>
        private static bool GetIsUnavailable(IActionValidation validator)
        {
            bool unavailable = (validator is AlwaysFalseValidator);
            if (!unavailable)
            {
                SimpleTrimmerAggregateActionValidation aggregateValidation = validator as SimpleTrimmerAggregateActionValidation;
                if (aggregateValidation != null)
                {
                    unavailable = aggregateValidation.AreAllFalseValidators();
                }
            }

            return unavailable;
        }

        /// <summary>
        /// Lookup is by exact runtime type, so a validator registered under a base type does not
        /// match a derived action.
        /// </summary>
        private static IActionValidation GetActionValidator(Sideable<IDictionary<Type, IActionValidation>> validators, StrictSide side, Type validatorType)
        {
            if (validators.HasSide(side) && validators.Value(side).ContainsKey(validatorType))
            {
                return validators.Value(side)[validatorType];
            }
            return null;
        }
    }
}
