/*
 * Presents a sub-array or single element of a primitive array variable as a variable definition
 * without creating child nodes. It keeps the parent definition and the leading indexes, and
 * derives path, address and the remaining shape from them. Other members read straight through to
 * the parent, whose Id it shares, and the setters for Content, MemoryTypes and VariableType throw.
 */
using System;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Converter;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class VariableDefinitionIndexer : Node, IVariableDefinition
    {
        private readonly VariableDefinition definition;

        internal int[] Indexes { get; }

        public VariableDefinitionIndexer(VariableDefinition definition, int[] indexes)
        {
            this.definition = definition;
            Indexes = indexes;
        }

        /// <summary>
        /// For example, parent path "Map" with indexes [2,1] gives "Map.2.1".
        /// </summary>
        public override string Path => definition.Path + "." + string.Join(".", Indexes);

        public int Id => definition.Id;

        /// <summary>
        /// This is the extent of the last indexed level, so one index gives Extents[0].
        /// </summary>
        public int Extent => definition.Extents[Indexes.Length - 1];

        /// <summary>
        /// These are the dimensions left after the indexed ones. Parent [3,4] with [2] leaves [4],
        /// and with [2,1] leaves [], which makes TotalCount 1.
        /// </summary>
        public int[] Dimensions => definition.Dimensions.Skip(Indexes.Length).ToArray();

        public int[] Distances => definition.Distances.Skip(Indexes.Length).ToArray();

        public int[] Extents => definition.Extents.Skip(Indexes.Length).ToArray();

        public ContentType Content
        {
            get => definition.Content;
            set => throw new InvalidOperationException("Not valid on indexer definition");
        }

        public MemoryTypes MemoryTypes
        {
            get => definition.MemoryTypes;
            set => throw new InvalidOperationException("Not valid on indexer definition");
        }

        public int TotalCount => Dimensions.Aggregate(1, (x, y) => x * y);

        public bool Volatile => definition.Volatile;
        public VariableTypes VariableType
        {
            get => definition.ResolveVariableType();
            set => throw new InvalidOperationException("Not valid on indexer definition");
        }

        /// <summary>
        /// Scope is kept on the indexer itself, not forwarded to the parent.
        /// </summary>
        public ScopeTypes Scope { get; set; }

        public int RowCount => Dimensions != null && Dimensions.Length > 1 ? Dimensions[0] : 1;

        public int ColumnCount =>
            Dimensions == null ? 1
            : Dimensions.Length > 1 ? Dimensions[1] //2-dimensional
            : Dimensions.Length > 0 ? Dimensions[0]
            : 1; // scalar has no dimensions, row and column is 1

        public int Address
        {
            get
            {
                // Adds each index times that level's distance divided by 8. For example, Address
                // 100, Distances [128,32] and indexes [2,1] give 100 + 16x2 + 4x1 = 136.
                int address = definition.Address;
                for (int i = 0; i < Indexes.Length; i++)
                {
                    address += definition.Distances[i] / 8 * Indexes[i];
                }

                return address;
            }
        }

        public int Wo => definition.Wo;

        public Locator GetLocator(string entry = null, bool activate = false)
        {
            return definition.GetLocator(entry, activate);
        }

        public Primitive Primitive => definition.Primitive;
        public Storage Storage => definition.Storage;
        public Access Access => definition.Access;
        public VariableConverter Converter => definition.Converter;
        public IVariableDefinition Prototype => definition;

        public VariableDefinition Parent => definition;
    }
} 
