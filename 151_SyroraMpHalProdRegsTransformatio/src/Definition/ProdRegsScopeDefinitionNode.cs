using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    /// <summary>
    /// The debugger text comes from the private DebuggerDisplay property below.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    internal class ProdRegsScopeDefinitionNode : DefinitionNode
    {
        internal ProdRegsScopeDefinitionNode(string name, ProdRegsDefinitionNode parent) : base(name, parent)
        {
        }

        /// <summary>
        /// Gets or Sets the child Units of this ProdRegsScopeNode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public IEnumerable<UnitDefinitionNode> Units { get; set; }

        /// <summary>
        /// Gets the Children for this <see cref="DefinitionNode"/>.
        /// </summary>
        /// <returns>The Children for this <see cref="DefinitionNode"/></returns>
        public override IEnumerable<IDefinitionNode> Children { get { return this.Units; } }

        /// <summary>
        /// Units is enumerated to count them every time the debugger shows this node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string DebuggerDisplay { get { return string.Format(CultureInfo.InvariantCulture, "Name = {0}, Unit Count={1}", this.Name, this.Units.Count()); } }
    }
}
