/*
 * Base for a transformer's outcome for one effect; subclasses expand it into effect selections for
 * a given set of records.
 */
using System.Collections.Generic;
using Syrora.MpHal.EffectsTransformationEngine;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal abstract class TransformationResult
    {
        public string EffectName { get; }

        protected TransformationResult(string effectName)
        {
            this.EffectName = effectName;
        }

        public abstract IEnumerable<EffectSelection> CreateEffectSelections(IEnumerable<EffectRecord> records);
    }
}
