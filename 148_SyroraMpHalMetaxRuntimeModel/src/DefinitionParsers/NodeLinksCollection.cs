/*
 * Records each parsed node with its NodeLinks and, once the tree is built, turns the stored names
 * into node references: locator, variable info and converter links on VariableDefinition nodes,
 * and prototype links on any node. Each pass groups the nodes by the name they point at, so each
 * distinct target is looked up only once from the root.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal sealed class NodeLinksCollection : INodeLinksCollection
{
    private readonly Dictionary<Node, NodeLinks> infoLinksDictionary = new Dictionary<Node, NodeLinks>();

    public void Add(Node node, NodeLinks links)
    {
        // Dictionary.Add throws if the same node is registered twice.
        infoLinksDictionary.Add(node, links);
    }

    public void ResolveLinks(Node rootNode)
    {
        ResolveLinks<LocatorInfo, VariableDefinition>(
            rootNode,
            pair => pair.Value[NodeLinkType.Locator],
            (vd, l) => vd.LocatorProvider = l);
        ResolveLinks<VariableDefinitionInfo, VariableDefinition>(
            rootNode,
            pair => pair.Value[NodeLinkType.VariableInfo],
            (vd, l) => vd.VariableInfo = l);
        ResolveLinks<Converter.VariableConverter, VariableDefinition>(
            rootNode,
            pair => pair.Value[NodeLinkType.Converter],
            (vd, l) => vd.Converter = l);
        ResolveLinks<Node, Node>(
            rootNode,
            pair => pair.Value[NodeLinkType.Prototype],
            (vd, l) => vd.Prototype = l);
    }

    private void ResolveLinks<T1Node,T2Node>(Node rootNode, System.Func<KeyValuePair<Node, NodeLinks>, string> keySelector, System.Action<T2Node, T1Node> action)
        where T1Node : Node
        where T2Node : Node
    {
        // Nodes without this link read as an empty string and fall into one shared group, which
        // ResolveLink skips along with a null key.
        IEnumerable<IGrouping<string, Node>> locatorGroups =
            infoLinksDictionary.GroupBy(keySelector, pair => pair.Key);
        foreach (IGrouping<string, Node> locatorGroup in locatorGroups)
        {
            ResolveLink(rootNode, locatorGroup, action);
        }
    }

    private static void ResolveLink<T1Node, T2Node>(Node rootNode, IGrouping<string, Node> infoLinkGroup, System.Action<T2Node, T1Node> action)
        where T1Node : Node
        where T2Node : Node
    {
        if (string.IsNullOrWhiteSpace(infoLinkGroup.Key))
        {
            return;
        }

        // A reference may carry a leading '#': "#loc1" is looked up as "loc1".
        string infoName = infoLinkGroup.Key.TrimStart('#');
        Node.TryGetChildNode(infoName, rootNode, out Node info);
        // Nodes in the group that are not of the target type are passed over, e.g. a non-variable
        // node that carries a locator link.
        foreach (T2Node variableDefinition in infoLinkGroup.OfType<T2Node>())
        {
            action(variableDefinition, (T1Node)info);
        }
    }
}
