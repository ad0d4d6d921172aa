/*
 * Describes one named state of an effect, with its Content and Selection texts and the register
 * regions that the transformations parse attaches to it.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.EffectsTransformationEngine
{

    internal class EffectState
    {
        public EffectState()
        {
            Regions = new List<RegionDefinition>();
        }

        public string Name { get; set; }

        public string Content { get; set; }

        public string Selection { get; set; }

        public List<RegionDefinition> Regions { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

}
