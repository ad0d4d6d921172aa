/*
 * Pairs a set of conditions with the result parameters to emit when they hold. GetResults turns
 * each result parameter into a state result named after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class TransformationNode
    {
        public IEnumerable<ConditionNode> Conditions { get; }

        public IEnumerable<ParameterNode> Results { get; }

        public TransformationNode(IEnumerable<ConditionNode> conditions, IEnumerable<ParameterNode> results)
        {
            if (conditions == null)
            {
                throw new ArgumentNullException(nameof(conditions));
            }

            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            this.Conditions = conditions;
            this.Results = results;
        }

        public IEnumerable<SelectionTransformationResult> GetResults(IInputProvider inputProvider, Dictionary<string, object> functionOutputValues, ProgramSlotInfo programSlotInfo)
        {
            // ToList evaluates every lookup now, inside the caller's try. A null value gives a
            // null State; otherwise the State is the value's ToString text.
            return this.Results.Select(result => new SelectionTransformationResult(result.Name, result.LookUpParameterValue(inputProvider, functionOutputValues, programSlotInfo)?.ToString())).ToList();
        }
    }
}
