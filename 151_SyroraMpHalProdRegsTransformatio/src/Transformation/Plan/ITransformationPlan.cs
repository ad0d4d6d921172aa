/*
 * A plan made of TransformationPart items that, given an input provider, produces a sequence of
 * EffectSelection results.
 */
using System.Collections.Generic;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal interface ITransformationPlan
    {
        IEnumerable<TransformationPart> Parts { get; }
        IEnumerable<EffectSelection> Transform(IInputProvider inputProvider);
    }
}
