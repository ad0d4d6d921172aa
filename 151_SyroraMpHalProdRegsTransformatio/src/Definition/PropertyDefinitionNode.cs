/*
 * Leaf node holding one property's parsed attributes. The parser fills it from the XML, and the
 * factory copies it into a PropertyDefinition.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    [DebuggerDisplay("Name = {Name}, Type='Format{Format}, Kind={Kind}'")]
    internal class PropertyDefinitionNode : DefinitionNode
    {
        internal PropertyDefinitionNode(string name, IDefinitionNode parent) : base(name, parent)
        {
        }

        /// <summary>
        /// Pairs the parent name with the property name: the unit name for unit properties, or
        /// "ProdRegs" for program properties.
        /// </summary>
        public ParameterKey Key { get; set; }

        /// <summary>
        /// Null when the attribute is blank. Otherwise "[2, 3]" parses to {2, 3}.
        /// </summary>
        public int[] Dimensions { get; set; }

        public double[] Frequencies { get; set; }

        public PropertyType Type { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public int Precision { get; set; }

        /// <summary>
        /// Null rather than empty when the XML lists no restrictions.
        /// </summary>
        public string[] Restrictions { get; set; }

        /// <summary>
        /// Gets the Children for this <see cref="DefinitionNode"/>.
        /// </summary>
        /// <returns>The Children for this <see cref="DefinitionNode"/></returns>
        public override IEnumerable<IDefinitionNode> Children
        {
            get { return Enumerable.Empty<IDefinitionNode>(); }
        }

        public int MaxBytes { get; set; }
    }
}
