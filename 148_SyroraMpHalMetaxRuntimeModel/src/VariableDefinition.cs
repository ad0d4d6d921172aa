/*
 * Models one variable as a node in the definition tree, with its address, byte size, array shape,
 * and a set-once converter and type info. For non-primitive kinds, Expand turns an array variable
 * into one child per element of its first dimension. Each child is a clone with a shifted address
 * and a fresh id from the value-id factory. Primitive arrays are not expanded; a lookup into one
 * is answered with a VariableDefinitionIndexer. CreateInstance binds the definition to a concrete
 * parent as a VariableInstanceDefinition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;
using Syrora.MpHal.MetaxRuntimeModel.Converter;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class VariableDefinition : Node, IVariableDefinition, ISopiLocatorProvider
    {
        private VariableDefinitionInfo variableInfo;
        private VariableConverter converter;

        public VariableDefinition()
        { }

        /// <summary>
        /// Copies the prototype's state, including Id, which Expand overwrites. Converter goes
        /// through its setter, which accepts the value because the new object has none yet. Arrays
        /// such as Dimensions are shared by reference, not duplicated.
        /// </summary>
        protected VariableDefinition(VariableDefinition prototype)
            : base(prototype)
        {
            variableInfo = prototype.variableInfo;
            LocatorProvider = prototype.LocatorProvider;
            Converter = prototype.Converter;
            Address = prototype.Address;
            Wo = prototype.Wo;
            Extent = prototype.Extent;

            Dimensions = prototype.Dimensions;
            Distances = prototype.Distances;
            Extents = prototype.Extents;
            Id = prototype.Id;
            
            Volatile = prototype.Volatile; 
        }

        /// <summary>
        /// We cannot trust parent to be luckily in sync with this
        /// </summary>
        public int Id { get; set; }

        public new IVariableDefinition Prototype => base.Prototype as IVariableDefinition;

        internal ILocatorProvider LocatorProvider { get; set; }

        /// <summary>
        /// Set-once rule: a second assignment throws once a non-null converter is stored, while
        /// assigning null leaves it open.
        /// </summary>
        public VariableConverter Converter
        {
            get => converter;
            set
            {
                if (converter != null)
                {
                    throw new InvalidOperationException("The Converter has already been set, it must only be set one times.");
                }
                converter = value;
            }
        }

        /// <summary>
        /// The same set-once rule as Converter applies here. Primitive, Storage and Access read
        /// through this value, so it must be set before they are used.
        /// </summary>
        internal VariableDefinitionInfo VariableInfo
        {
            get => variableInfo;
            set
            {
                if (variableInfo != null)
                {
                    throw new InvalidOperationException("The variable info has already been set, it must only be set one times.");
                }
                variableInfo = value;
            }
        }

        /// <summary>
        /// Just stored as separate dimensions, so we can easily ask for "RowCount".
        /// </summary>
        public int[] Dimensions { get; set; }
        public int[] Distances { get; set; }
        public int[] Extents { get; set; }
        public ContentType Content { get; set; }

        public MemoryTypes MemoryTypes { get; set; }

        /// <summary>
        /// This is the product of all dimensions, and null or empty counts as a scalar of 1. For
        /// example, Dimensions [3,4] gives 12.
        /// </summary>
        public int TotalCount => Dimensions?.Aggregate(1, (x, y) => x * y) ?? 1;

        /// <summary>
        /// With [3,4], RowCount is 3 and ColumnCount is 4. A one-dimensional [5] gives 1 row of 5
        /// columns. Only the first two dimensions count, so [2,3,4] gives 2 by 3.
        /// </summary>
        public int RowCount => Dimensions != null && Dimensions.Length > 1 ? Dimensions[0] : 1;

        public int ColumnCount =>
            Dimensions == null ? 1
            : Dimensions.Length > 1 ? Dimensions[1] //2-dimensional
            : Dimensions.Length > 0 ? Dimensions[0]
            : 1; // scalar has no dimensions, row and column is 1

        public int Address { get; set; }
        public int Wo { get; set; }

        /// <summary>
        /// Size in bytes.
        /// </summary>
        public int Extent { get; set; }

        public Primitive Primitive => variableInfo.Primitive;
        public Storage Storage => variableInfo.Storage;
        public Access Access => variableInfo.Access;

        public bool Volatile { get; set; }

        public Locator GetLocator(string entry = null, bool activate = false)
        {
            return LocatorProvider?.GetLocator(entry, activate);
        }

        public VariableTypes VariableType { get; set; }

        /// <summary>
        /// For a primitive array, the remaining path segments are parsed as integer indexes instead
        /// of child names and wrapped in an indexer. For example, segments "2" and "1" from index
        /// onward yield [2,1]. A non-numeric segment makes Convert.ToInt32 throw.
        /// </summary>
        public override bool TryGetChildNode(string[] names, int index, out Node node)
        {
            if (Dimensions != null
                && Dimensions.Length > 0
                && Kind.Equals("primitive", StringComparison.OrdinalIgnoreCase))
            {
                int[] indexes = names.Skip(index).Select(s => Convert.ToInt32(s, CultureInfo.InvariantCulture)).ToArray();
                // Fewer indexes than dimensions are allowed and address a sub-array, but more are
                // rejected.
                if (indexes.Length > Dimensions.Length)
                {
                    throw new InvalidOperationException(
                        "The rank of the indexes extracted from names is invalid according to the dimensions");
                }

                node = new VariableDefinitionIndexer(this, indexes);
                return true;
            }

            return base.TryGetChildNode(names, index, out node);
        }

        protected override void Expand(IVariableValueIdFactory valueIdFactory)
        {
            if (Dimensions == null || Dimensions.Length == 0
                || Kind.Equals("string", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Primitive arrays stay unexpanded, and TryGetChildNode serves their elements through
            // indexers.
            if (Kind.Equals("primitive", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The template is cloned before Children is cleared, so every element copy starts from
            // the definition as it was.
            var protoVariant = (VariableDefinition)Clone();
            Children.Clear();

            int extent = Extents[0];
            // The element stride is Distances[0] divided by 8. For example, 32 gives 4, so element
            // 3 sits at Address + 12. Each child takes Extents[0] as its Extent plus the remaining
            // dimensions, so [3,4] yields three children of shape [4].
            int size = Distances[0] / 8;

            int[] dimensions = Dimensions.Skip(1).ToArray();
            int[] distances = Distances.Skip(1).ToArray();
            int[] extents = Extents.Skip(1).ToArray();

            for (int i = 0; i < Dimensions[0]; i++)
            {
                var child = (VariableDefinition)protoVariant.Clone();

                child.Id = valueIdFactory.CreateNewValueId();

                child.Name = i.ToString(CultureInfo.InvariantCulture);
                child.Address = protoVariant.Address + (size * i);
                child.Wo = protoVariant.Wo;
                child.Dimensions = dimensions;
                child.Distances = distances;
                child.Extents = extents;
                child.Extent = extent;

                // The element index is appended to the prototype link, so "X" becomes "X.2" for
                // element 2.
                if (child.Links.HasLink(NodeLinkType.Prototype))
                {
                    child.Links[NodeLinkType.Prototype] += "." + child.Name;
                }

                // Descendants of the copy get new ids and the same element offset. Their prototype
                // links are rebuilt from the child's link plus their own Path.
                foreach (var descendant in child.OfType<VariableDefinition>())
                {
                    descendant.Id = valueIdFactory.CreateNewValueId();
                    descendant.Address += size * i;
                    if (child.Links.HasLink(NodeLinkType.Prototype))
                    {
                        descendant.Links[NodeLinkType.Prototype] =
                            child.Links[NodeLinkType.Prototype] + "." + descendant.Path;
                    }
                }

                AddChild(child);
            }
        }

        protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node parent)
        {
            // Without a parent, nothing is instantiated.
            if (parent is null)
            {
                return Enumerable.Empty<Node>();
            }

            // The instance constructor attaches the instance to parent. It takes a fresh id and
            // points back to this definition as its prototype.
            var tmp = new VariableInstanceDefinition(this, parent) { Id = valueIdFactory.CreateNewValueId(), Prototype = this };
            return new[] { tmp };
        }

        public override string ToString()
        {
            return "Address: " + Address;
        }

        /// <summary>
        /// Returns the same as GetLocator(null, false), and null when no LocatorProvider is set.
        /// </summary>
        public Locator GetLocator()
        {
            return LocatorProvider?.GetLocator(null, false);
        }

        public override object Clone()
        {
            return new VariableDefinition(this);
        }

        public ScopeTypes Scope { get; set; }
    }
}
