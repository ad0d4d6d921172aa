using System.Collections.Generic;
using System.Diagnostics;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    /// <summary>
    /// Sits under a scope node. Its Children are its Properties, which the parser fills as an array
    /// in document order.
    /// </summary>
    internal class UnitDefinitionNode : DefinitionNode
    {
        internal UnitDefinitionNode(string name, ProdRegsScopeDefinitionNode parent) : base(name, parent)
        {
        }

        /// <summary>
        /// Gets or Sets the child Properties of this UnitNode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public IEnumerable<PropertyDefinitionNode> Properties { get; set; }

        /// <summary>
        /// Gets the Children for this <see cref="DefinitionNode"/>.
        /// </summary>
        /// <returns>The Children for this <see cref="DefinitionNode"/></returns>
        public override IEnumerable<IDefinitionNode> Children { get { return this.Properties; } }
    }
}
