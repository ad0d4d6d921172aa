/*
 * Evaluates guard expressions made of condition ids joined by " OR " and " AND ", where a leading
 * "!" negates an id. Each id is looked up in the injected IConditionCatalog and called with a
 * StateMachineConditionInput built from the state's full path. AND binds tighter than OR: the text
 * is split on OR, each part is split on AND, and the first OR part whose AND parts all hold makes
 * the result true. Parentheses are not recognised. Any exception raised while checking conditions
 * is rethrown wrapped in StateMachineEngineExternalException.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    [Export(typeof(IGuardEvaluator), IsSingleton = false)]
    public class GuardEvaluator : IGuardEvaluator
    {
        private readonly IConditionCatalog conditionCatalog;

        /// <summary>
        /// The spaces belong to the operator, and matching is case-sensitive, so "A or B" is read
        /// as a single id.
        /// </summary>
        public string OrOperator => " OR ";

        public string AndOperator => " AND ";

        private const string negation = "!";

        /// <summary>
        /// The same values as OrOperator and AndOperator, kept static for ContainsAnyOperators.
        /// </summary>
        private static readonly string[] operators = new[] { " OR ", " AND " };

        [ImportingConstructor]
        public GuardEvaluator(IConditionCatalog conditionCatalog)
        {
            this.conditionCatalog = conditionCatalog;
        }

        public bool EvaluateGuards(string guards, string[] fullPath)
        {
            // A missing guard expression always passes.
            if (string.IsNullOrEmpty(guards)) return true;

            // no operator in guard expression
            if (!ContainsAnyOperators(guards)) return GetConditionsResult(new [] { guards }, fullPath);

            // split guard expression by OR operator and take first passed
            CheckForOperator(guards, out var orConditions, OrOperator);
            foreach (var orguard in orConditions)
            {
                // For "A AND !B OR C", the parts are "A AND !B" and "C". The first is true when A
                // holds and B does not; only if it is false is C evaluated.
                var resultFromAndGuards = CheckForOperator(orguard, out var andConditions, AndOperator)
                    // split guard expression by AND operator and combine results
                    ? GetConditionsResult(andConditions, fullPath)
                    // evaluate guard
                    : GetConditionsResult(new [] { orguard.Trim() }, fullPath);

                if (resultFromAndGuards) return true;
            }
            return false;
        }

        /// <summary>
        /// Splits on both operators and on "!", then checks whether conditionId appears as one of
        /// the pieces. For "A AND !B" with "B", the pieces are "A" and "B", so the result is true.
        /// A null or empty argument gives false.
        /// </summary>
        public bool CheckForMultipleGuardCondition(string guardIds, string conditionId)
        {
            if (string.IsNullOrEmpty(guardIds) || string.IsNullOrEmpty(conditionId))
            {
                return false;
            }

            return guardIds.Split(new[] { OrOperator, AndOperator, negation }, StringSplitOptions.RemoveEmptyEntries).Any(guard => guard == conditionId);
        }

        private bool GetConditionsResult(string[] conditions, string[] fullPath)
        {
            // Starts at true, so an empty list passes. Because &= does not short-circuit, every
            // known condition is still called after one of them returns false.
            var result = true;
            try
            {
                foreach (var guard in conditions)
                {
                    // An id the catalog does not know makes the whole AND group false straight
                    // away.
                    if (!conditionCatalog.TryGetCondition(guard.TrimStart(negation.ToCharArray()), out var condition)) return false;
                    var conditionInput = new StateMachineConditionInput(fullPath);
                    var eval = guard.StartsWith(negation) ? !condition(conditionInput) : condition(conditionInput);
                    result &= eval;
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the catalog lookup are wrapped here as well as those from the
                // condition itself.
                throw new StateMachineEngineExternalException("failed to check condition", exception);
            }
            return result;
        }

        private static bool ContainsAnyOperators(string conditions)
        {
            foreach (var op in operators)
            {
                if (conditions.IndexOf(op) >= 0) return true;
            }
            return false;
        }

        private bool CheckForOperator(string conditions, out string[] operatorConditions, string @operator)
        {
            operatorConditions = conditions.Split(new string[] { @operator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim()).ToArray();
            // True only when the split leaves more than one part; "A AND" leaves just "A" and
            // returns false.
            return operatorConditions.Length > 1;
        }

    }
}
