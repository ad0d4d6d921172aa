/*
 * Root of the parsed definition tree. It holds the version strings, the general and program scope
 * nodes, the template groups, the valid slots and the program property nodes keyed by name. All of
 * these are settable so the parser can fill them in. The root has no parent. A debugger summary
 * shows counts of each collection.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    [DebuggerDisplay("Version={" + nameof(Version) + "}, {" + nameof(DebuggerDisplay) + ",nq}")]
    internal class ProdRegsDefinitionNode : IDefinitionNode
    {
        public string Version { get; set; }

        public string SchemaVersion { get; set; }

        public ProdRegsScopeDefinitionNode GeneralDefinition { get; set; }

        public ProdRegsScopeDefinitionNode ProgramDefinition { get; set; }

        public IEnumerable<ProgramTemplateGroupNode> ProgramTemplateGroups { get; set; }

        public string[] ValidProdRegsProgramSlots { get; set; }

        public IDictionary<string, PropertyDefinitionNode> ProgramProperties { get; set; }

        #region IDefinitionNode

        public IDefinitionNode Parent => null;

        /// <summary>
        /// Children are the two scope nodes followed by the template groups; Union drops
        /// duplicates, and ProgramTemplateGroups must be non-null when this is read.
        /// </summary>
        public IEnumerable<IDefinitionNode> Children => new IDefinitionNode[] { GeneralDefinition, ProgramDefinition }.Union(ProgramTemplateGroups);

        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string DebuggerDisplay => string.Format(
                CultureInfo.InvariantCulture,
                "Units in GeneralScope={0}, Units in ProgramScope={1} ValidProdRegsProgramSlots = {2}, ProgramProperties={3}",
                EnumerableCountToString(GeneralDefinition.Units),
                EnumerableCountToString(ProgramDefinition.Units),
                EnumerableCountToString(ValidProdRegsProgramSlots),
                EnumerableCountToString(ProgramProperties)
                );

        /// <summary>
        /// A null collection is reported as zero items.
        /// </summary>
        private static int EnumerableCountToString<T>(IEnumerable<T> col)
        {
            return col == null ? 0 : col.Count();
        }
    }
}
