/*
 * Read-only index over the definitions of one memory map: a full node tree for path and id
 * lookups, a separate region view for lookups driven by control items, and tables for control,
 * region and miscellaneous definitions. The `Select…` methods throw when a lookup fails, the
 * `TrySelect…` methods return false, and both accept only nodes that are variable definitions.
 * `TraverseNodes` drives the export tree build, and enumeration yields only primitive and bitfield
 * variables.
 */
using System;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel;
internal class MemoryMapDefinitionContainer : System.Collections.Generic.IEnumerable<IVariableDefinition>, System.Collections.IEnumerable
{
    public ControlDefinitionTable Control { get; private set; }

    public RegionDefinitionTable Regions { get; private set; }

    public MiscellaneousDefinitionTable Miscellaneous { get; private set; }

    public Version Version { get; }

    private readonly Node allNodes;

    private readonly Node regionView;

    internal MemoryMapDefinitionContainer(Node rootNode, Node regionView, ControlDefinitionTable controlDefinitionTable, RegionDefinitionTable regionDefinitionTable, MiscellaneousDefinitionTable miscellaneousDefinitionTable, Version version)
    {
        allNodes = rootNode;
        this.regionView = regionView;
        Control = controlDefinitionTable;
        Regions = regionDefinitionTable;
        Miscellaneous = miscellaneousDefinitionTable;
        Version = version;
    }

    /// <summary>
    /// The root is passed to `processNodeFunc` without a follow-up callback. Each enumerated node
    /// then gets `processNodeFunc` followed at once by `childNodeProcessedFunc` with that node's
    /// result, which is the order that callbacks sharing `state` rely on.
    /// </summary>
    internal void TraverseNodes<TState, TResult>(Func<Node, TState, TResult> processNodeFunc, Action<Node, Node, TState, TResult> childNodeProcessedFunc, TState state)
    {
        processNodeFunc(allNodes, state);
        foreach (Node allNode in allNodes)
        {
            TResult val = processNodeFunc(allNode, state);
            childNodeProcessedFunc?.Invoke(allNode.Parent, allNode, state, val);
        }
    }

    internal IVariableDefinition SelectVariableDefinition(string path)
    {
        if (!TrySelectVariableDefinition(path, out var variableDefinition))
        {
            throw new global::System.InvalidOperationException("Variable not found: " + path);
        }
        return variableDefinition;
    }

    internal IVariableDefinition SelectVariableDefinition(int variableId)
    {
        if (!Node.TryGetChildNode(variableId, allNodes, out var variableNode))
        {
            throw new global::System.InvalidOperationException($"Variable with ID={variableId} not found");
        }
        // A node with this id that is not a variable definition yields null instead of an
        // exception.
        return variableNode as IVariableDefinition;
    }

    /// <summary>
    /// Unlike the string overload, this one returns null rather than throwing when the node is not
    /// a variable definition.
    /// </summary>
    internal IVariableDefinition SelectVariableDefinition(global::System.ReadOnlySpan<char> path)
    {
        Node childNode = allNodes.GetChildNode(path);
        return childNode as IVariableDefinition;
    }

    internal bool TrySelectVariableDefinition(string path, out IVariableDefinition variableDefinition)
    {
        variableDefinition = null;
        if (!Node.TryGetChildNode(path, allNodes, out var variableNode))
        {
            return false;
        }
        variableDefinition = variableNode as IVariableDefinition;
        return variableDefinition != null;
    }

    internal IVariableDefinition SelectVariableDefinition(string path, global::System.Collections.Generic.IEnumerable<IGenericValueElement> controlItems)
    {
        if (!TrySelectVariableDefinition(path, controlItems, out var variableDefinition))
        {
            throw new global::System.InvalidOperationException("Variable not found: " + path);
        }
        return variableDefinition;
    }

    internal bool TrySelectVariableDefinition(string path, global::System.Collections.Generic.IEnumerable<IGenericValueElement> controlItems, out IVariableDefinition variableDefinition)
    {
        variableDefinition = null;
        // Searches `regionView` rather than the full tree, using the control items to choose the
        // instance.
        if (!Node.TryGetChildNode(path, regionView, controlItems, out var variableNode))
        {
            return false;
        }
        variableDefinition = variableNode as IVariableDefinition;
        return variableDefinition != null;
    }

    public global::System.Collections.Generic.IEnumerator<IVariableDefinition> GetEnumerator()
    {
        // Definitions with a blank kind, or with any kind other than "primitive" or "bitfield"
        // (case-insensitive), are left out.
        return global::System.Linq.Enumerable.Where(allNodes.OfType<IVariableDefinition>(), (IVariableDefinition n) => !string.IsNullOrWhiteSpace(n.Kind) && (n.Kind.Equals("primitive", global::System.StringComparison.OrdinalIgnoreCase) || n.Kind.Equals("bitfield", global::System.StringComparison.OrdinalIgnoreCase))).GetEnumerator();
    }

    global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
