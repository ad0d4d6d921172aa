/*
 * Produces one content result per program slot. Each declared variable is evaluated against the
 * input provider and the function output values, and the resulting name-to-value map becomes a
 * single ContentTransformationResult under EffectName. Variables that point at a named parameter
 * are replaced by copies of that parameter while the Variables sequence is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class ContentTransformer : Transformer
    {
        public string EffectName { get; }

        public IEnumerable<ParameterNode> Variables { get; }

        public ContentTransformer(
            ILookup<ProgramSlotInfo, EffectRecord> slot2Records,
            IEnumerable<FunctionNode> functions,
            IEnumerable<ParameterNode> parameters,
            string effectName,
            IEnumerable<ParameterNode> variables)
            : base(slot2Records, functions)
        {
            if (variables == null)
            {
                throw new ArgumentNullException(nameof(variables));
            }

            this.EffectName = effectName;
            // Select is not materialized, so this mapping, and its exception, runs each time
            // Variables is enumerated rather than here.
            this.Variables = variables.Select(variable =>
            {
                // A Link without a '.' (for example 'Gain') names a parameter, while dotted links
                // and null links are kept as they are.
                if(variable.Link?.Split('.').Length != 1)
                {
                    return variable;
                }
                // SingleOrDefault throws if two parameters share the name, and a null parameter
                // list leads to the ArgumentException below.
                var parameterForVariable = parameters?.SingleOrDefault(p => p.Name == variable.Link);
                if (parameterForVariable is null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find parameter '{0}' referred to by variable '{1}'", variable.Link, variable.Name));
                }
                // The copy keeps the parameter's lookup delegate but takes the variable's name,
                // which becomes the key in the result map.
                return new ParameterNode(variable.Name, parameterForVariable);
            });
        }

        protected override IEnumerable<TransformationResult> GetTransformerResults(
            IInputProvider inputProvider,
            Dictionary<string, object> functionOutputValues,
            ProgramSlotInfo programSlotInfo)
        {
            // Duplicate variable names make ToDictionary throw.
            var variableValues =
                this.Variables.ToDictionary(
                    variable => variable.Name,
                    variable => variable.LookUpParameterValue(inputProvider, functionOutputValues, programSlotInfo));

            var result = new ContentTransformationResult(this.EffectName, variableValues);
            return new List<ContentTransformationResult> { result };
        }
    }
}
