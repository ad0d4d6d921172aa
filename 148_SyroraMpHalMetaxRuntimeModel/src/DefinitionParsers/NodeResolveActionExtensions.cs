/*
 * Deferred fix-ups that PackDefinitionParser registers with the resolver for pack nodes: stamping
 * a scope onto control vector instances, or adding an instance to the Instances list of the
 * definition it references.
 */
using System;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal static class NodeResolveActionExtensions
{
    internal static void ResolveControlVectorInstanceScope(this Node node)
    {
        foreach (ControlVectorInstanceDefinition instance in node.OfType<ControlVectorInstanceDefinition>())
        {
            // The scope comes from the parent node's Name; a name that does not parse as a
            // ScopeTypes value yields int.MinValue cast to ScopeTypes.
            instance.Scope = Enum.TryParse(node.Name, out ScopeTypes scopeType) ? scopeType : (ScopeTypes)int.MinValue;
        }
    }

    internal static void ResolveRegionInstanceReference(this RegionInstance instance)
    {
        instance.RegionReference.Instances.Add(instance);
    }

    internal static void ResolveControlVectorInstanceReference(this ControlVectorInstanceDefinition instance)
    {
        instance.ControlVectorReference.Instances.Add(instance);
    }

    internal static void ResolveMiscellaneousInstanceReference(this MiscellaneousInstance instance)
    {
        // A miscellaneous instance may have no reference, and then it is not registered anywhere.
        if (instance.MiscellaneousReference != null)
        {
            instance.MiscellaneousReference.Instances.Add(instance);
        }
    }
}
