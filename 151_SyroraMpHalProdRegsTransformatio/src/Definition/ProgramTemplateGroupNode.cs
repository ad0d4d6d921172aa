/*
 * Holds one parsed program template group as a leaf node, with the template names in
 * ProgramTempletes and the unit Link strings in Units, so it returns no children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal class ProgramTemplateGroupNode:DefinitionNode
    {
        public ProgramTemplateGroupNode(string name, IDefinitionNode parent) : base(name, parent)
        {
        }

        public string[] ProgramTempletes { get; set; }

        public string[] Units { get; set; }

        public override IEnumerable<IDefinitionNode> Children
        {
            get { return Enumerable.Empty<IDefinitionNode>(); }
        }
    }
}
