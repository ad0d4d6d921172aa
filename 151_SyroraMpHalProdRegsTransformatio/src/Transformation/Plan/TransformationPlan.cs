/*
 * Entry point of a plan: runs each part in order with the same input provider and returns all
 * their effect selections as one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class TransformationPlan : ITransformationPlan
    {
        public IEnumerable<TransformationPart> Parts { get; }

        public TransformationPlan(IEnumerable<TransformationPart> parts)
        {
            this.Parts = parts ?? throw new ArgumentNullException(nameof(parts));
        }

        public IEnumerable<EffectSelection> Transform(IInputProvider inputProvider)
        {
            // ToList runs all parts now, so failures surface from this call rather than during
            // later enumeration.
            return this.Parts.SelectMany(part => part.Transform(inputProvider)).ToList();
        }
    }
}
