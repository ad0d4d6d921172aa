/*
 * Maps a HIID property through crossbar writer and reader functions. ToChip passes the value to
 * the writer as "hiid_if_var" and renames each returned register from its crossbar name to its
 * chip name. FromChip renames the other way, converting each chip register, runs the reader and
 * returns its "hiid_if_var" result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions
{
    internal class FunctionHiidMappingDefinition : HiidMappingDefinition
    {
        /// <summary>
        /// The key represents the name used in the chip while the value is the hiid name to use in the crossbar.
        /// </summary>
        public override IEnumerable<string> RegisterNames { get { return RegisterMappings.Keys; } }
        public IReadOnlyDictionary<string, string> RegisterMappings { get; set; }
        public ICrossBarInfo CrossBarInfo { get; set; }

        public override IReadOnlyDictionary<string, object> ToChip(object value, ICrossBarProvider crossBarProvider)
        {
            var registers = crossBarProvider.ExecuteWriter(CrossBarInfo, new Dictionary<string, object>
            {
                {"hiid_if_var", value },
            });

            // Single needs each writer output name to appear exactly once among the
            // RegisterMappings values; an unmapped or repeated name throws.
            return registers.ToDictionary(o => RegisterMappings.Single(r => r.Value == o.Key).Key, o => o.Value);
        }

        public override object FromChip(IReadOnlyDictionary<string, object> registers, Func<object, object> converter, ICrossBarProvider crossBarProvider)
        {
            if (registers == null)
            {
                return null;
            }
            var result = crossBarProvider.ExecuteReader(CrossBarInfo, RegisterMappings.ToDictionary(r => r.Value, r => converter(registers[r.Key])));
            return result["hiid_if_var"];
        }
    }
}
