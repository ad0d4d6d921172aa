/*
 * Carries the state chosen for one effect and expands it into one state selection per effect
 * record, each with the same State string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.EffectsTransformationEngine;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class SelectionTransformationResult : TransformationResult
    {
        public string State { get; }

        public SelectionTransformationResult(string effectName, string state)
            : base(effectName)
        {
            this.State = state;
        }

        public override IEnumerable<EffectSelection> CreateEffectSelections(IEnumerable<EffectRecord> records)
        {
            // This is checked when called, since the Select below stays deferred until the caller
            // enumerates it.
            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));
            }

            return records.Select(record => new EffectSelectionState
            {
                EffectName = this.EffectName,
                ScopeRecord = record.Record,
                State = this.State
            });
        }
    }
}
