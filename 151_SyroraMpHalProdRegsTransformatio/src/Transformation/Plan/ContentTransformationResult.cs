/*
 * Carries the variable values computed by a ContentTransformer and expands them into one formula
 * selection per effect record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.EffectsTransformationEngine;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class ContentTransformationResult : TransformationResult
    {
        public IReadOnlyDictionary<string, object> VariableValues { get; }

        public ContentTransformationResult(string effectName, IReadOnlyDictionary<string, object> variableValues)
            : base(effectName)
        {
            VariableValues = variableValues;
        }

        public override IEnumerable<EffectSelection> CreateEffectSelections(IEnumerable<EffectRecord> records)
        {
            // The check runs when the method is called, not when the selections are enumerated,
            // because the method is not an iterator.
            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));
            }

            // Each selection gets its own new dictionary built from VariableValues, and the whole
            // sequence stays deferred until the caller enumerates it.
            return records.Select(record => new EffectSelectionFormula
            {
                EffectName = this.EffectName,
                ScopeRecord = record.Record,
                Parameters = this.VariableValues.ToDictionary(item => item.Key, item => item.Value)
            });
        }
    }
}
