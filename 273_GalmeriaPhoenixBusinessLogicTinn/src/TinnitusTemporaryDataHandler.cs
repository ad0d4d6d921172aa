/*
 * Keeps tinnitus shaping levels per program and side in generic system data, under one value name.
 * The stored object is a TinnitusShapingLevelDataObject whose dictionary is keyed by noise type.
 * Save creates that object on first use or replaces a single noise-type entry. Load hands back a
 * copy of one entry, or null. Clear removes the whole object, which drops every noise type for
 * that program and side.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using Syrora.MpConfig;

using Galmeria.Phoenix.Composition;
namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    [Export(typeof(ITinnitusTemporaryDataHandler), IsSingleton = true)]
    internal class TinnitusTemporaryDataHandler : ITinnitusTemporaryDataHandler
    {
        const string ValueName = "TinnitusShapingLevel";

        public void Clear(GenericSystemData data, ProgramId program, StrictSide side)
        {
            data.RemoveProgramValue(side, program, ValueName);
        }

        public double[] Load(GenericSystemData data, ProgramId program, StrictSide side, string noiseType)
        {
            // Null is returned when nothing is stored under the name or when the stored value is
            // of another type.
            if (!(data.GetProgramValue(side, program, ValueName) is TinnitusShapingLevelDataObject d))
            {
                return null;
            }

            if (d.ShapingLevel == null || !d.ShapingLevel.TryGetValue(noiseType, out var r))
            {
                return null;
            }

            // The caller gets the result of Copy, not the array held in the dictionary.
            return r.Copy();
        }

        public void Save(GenericSystemData data, [NotNull] double[] shapingLevel, ProgramId program, StrictSide side, string noiseType)
        {
            if (shapingLevel == null)
            {
                throw new ArgumentNullException(nameof(shapingLevel), "Shaping level must be defined!");
            }

            // Only when no object exists yet is one created and registered with SetProgramValue.
            // Otherwise the existing object is changed in place, with no further SetProgramValue
            // call.
            if (!(data.GetProgramValue(side, program, ValueName) is TinnitusShapingLevelDataObject d))
            {
                d = new TinnitusShapingLevelDataObject
                {
                    ShapingLevel = new Dictionary<string, double[]>
                    {
                        [noiseType] = shapingLevel.Copy()
                    }
                };
                data.SetProgramValue(d, side, program, ValueName);
                return;
            }

            if (d.ShapingLevel != null)
            {
                // Indexer assignment replaces an existing entry for the same noise type, where Add
                // would throw.
                d.ShapingLevel[noiseType] = shapingLevel.Copy();
            }
            else
            {
                d.ShapingLevel = new Dictionary<string, double[]>
                {
                    [noiseType] = shapingLevel.Copy()
                };
            }
        }
    }
}
