/*
 * Base for the named nodes of the parsed definition tree. It stores a name and parent fixed at
 * construction and leaves each subclass to expose its own children.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    [DebuggerDisplay("Name = {" + nameof(Name) + "}")]
    internal abstract class DefinitionNode : IDefinitionNode
    {
        private readonly string name;
        private readonly IDefinitionNode parent;

        protected DefinitionNode(string name, IDefinitionNode parent)
        {
            this.name = name;
            this.parent = parent;
        }

        public string Name => name;

        public IDefinitionNode Parent => parent;

        public abstract IEnumerable<IDefinitionNode> Children { get; }
    }
}
