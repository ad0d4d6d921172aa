/*
 * A grouping node whose instance is a single Pack module that copies access code, category, name
 * and key and points back to this module as its prototype. Node.CreateInstances then instances the
 * children beneath it.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class Module: Node
{
    public Module()
    {
    }

    protected override IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node? parent)
    {
        Module module = new Module
        {
            AccessCode = AccessCode,
            Category = Category,
            Kind = "Pack",
            Name = Name,
            Prototype = this,
            Key = Key
        };
        parent?.AddChild(module);
        return new[] { module };
    }
}
