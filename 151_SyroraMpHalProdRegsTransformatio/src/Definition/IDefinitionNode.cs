/*
 * Describes a node in a definition tree, linked upward to its parent and downward to its children.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IDefinitionNode
    {
        IDefinitionNode Parent { get; }
        IEnumerable<IDefinitionNode> Children { get; }
    }
}
