/*
 * Holds the results of executing an action: which trimmers were changed and, separately for the
 * left and right side, which response-curve scopes were changed.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ActionExecute
{
    public class ExecuteActionReturnValues
    {
        [NotNull]
        public HashSet<TrimmerLocator> ModifiedTrimmers { get; }

        [NotNull]
        public Sideable<HashSet<ResponseCurveScope>> ModifiedCurves { get; }

        public ExecuteActionReturnValues()
        {
            ModifiedTrimmers = new HashSet<TrimmerLocator>();
            // Both sides start with their own empty set, so callers can add to Left or Right
            // without null checks.
            ModifiedCurves = new Sideable<HashSet<ResponseCurveScope>>
            {
                Left = new HashSet<ResponseCurveScope>(),
                Right = new HashSet<ResponseCurveScope>()
            };
        }
    }
}
