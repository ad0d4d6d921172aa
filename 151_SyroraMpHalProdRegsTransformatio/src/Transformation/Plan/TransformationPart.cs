/*
 * Runs a named group of transformers in order against one input provider and concatenates their
 * selections, tagging any failure with the group name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan
{
    internal class TransformationPart
    {
        public string Name { get; }

        public IEnumerable<Transformer> Transformers { get; }

        public TransformationPart(string name, IEnumerable<Transformer> transformers)
        {
            if (transformers == null)
            {
                throw new ArgumentNullException(nameof(transformers));
            }

            this.Name = name;
            this.Transformers = transformers;
        }

        public IEnumerable<EffectSelection> Transform(IInputProvider inputProvider)
        {
            try
            {
                // ToList forces every transformer to run inside the try; a deferred sequence would
                // fail later, outside it, without the TransformationName entry.
                return this.Transformers.SelectMany(transformer => transformer.Transform(inputProvider)).ToList();
            }
            catch (Exception exception)
            {
                exception.Data["TransformationName"] = this.Name;
                throw;
            }
        }
    }
}
