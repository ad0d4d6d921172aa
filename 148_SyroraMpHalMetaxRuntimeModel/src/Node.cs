/*
 * Base of the memory-map tree. Each node owns its children keyed by unique name, knows its parent,
 * and may point to a prototype it was instanced from. Enumerating a node yields all its
 * descendants breadth-first, excluding the node itself; loaders and splitters use this to scan the
 * tree. ExpandNodes and CreateInstances recurse pre-order and call the virtual Expand and
 * CreateInstance hooks, which subclasses override to add nodes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class Node : IEnumerable<Node>
{
    private readonly Dictionary<string, Node> children = new();

    public Node()
    {
        Links = new NodeLinks();
    }

    /// <summary>
    /// Copies the prototype's own Prototype, not the prototype itself. Links are cloned, and
    /// children are deep-copied through the virtual Clone so subclasses copy as their own type. Key
    /// is not copied.
    /// </summary>
    protected Node(Node prototype)
    {
        Kind = prototype.Kind;
        Name = prototype.Name;
        Prototype = prototype.Prototype;
        Category = prototype.Category;
        Links = (NodeLinks)prototype.Links.Clone();
        AccessCode = prototype.AccessCode;
        foreach (var child in prototype.children.Values)
        {
            var clonedChild = (Node)child.Clone();
            clonedChild.Parent = this;
            AddChild(clonedChild);
        }
    }

    protected IDictionary<string, Node> Children => children;

    public virtual string? Name { get; set; }

    public virtual string? Kind { get; set; }

    public virtual Category Category { get; set; }

    public virtual NodeLinks Links { get; private set; }

    public virtual int AccessCode { get; set; }

    public virtual string? Path => ComposePath();

    public virtual Node? Parent { get; private set; }

    public virtual Node? Prototype { get; internal set; }

    public virtual int? Key { get; internal set; }

    /// <summary>
    /// Names must be unique within a parent: Dictionary.Add throws on a duplicate or null name.
    /// </summary>
    internal void AddChild(Node node)
    {
        node.Parent = this;
        children.Add(node.Name!, node);
    }

    /// <summary>
    /// The removed node keeps its Parent reference.
    /// </summary>
    internal void RemoveChild(Node node)
    {
        children.Remove(node.Name!);
    }

    public Node GetChildNode(string childName)
    {
        if (!TryGetChildNode([childName], 0, out var node))
        {
            throw new InvalidOperationException("Child node not found: " + childName);
        }

        return node!;
    }

    /// <summary>
    /// The base lookup uses only names[index]; overrides receive the whole array and the position.
    /// </summary>
    public virtual bool TryGetChildNode(string[] names, int index, out Node? node)
    {
        return children.TryGetValue(names[index], out node);
    }

    /// <summary>
    /// Walks a dotted path and throws at the first missing segment.
    /// </summary>
    public static Node GetChildNode(string path, Node searchNode)
    {
        var names = path.Split('.');
        var node = searchNode;
        foreach (string name in names)
        {
            node = node.GetChildNode(name);
        }

        return node;
    }

    /// <summary>
    /// A leading '#' skips the first 11 characters. For "A.B", the first pass takes "A" and leaves
    /// "B"; the second finds no dot, takes "B" and ends the loop. A missing segment sets current to
    /// null, and the null-conditional skips the rest. An empty path throws on path[0].
    /// </summary>
    internal Node? GetChildNode(ReadOnlySpan<char> path)
    {
        var current = this;
        if (path[0] == '#')
        {
            path = path.Slice(11);
        }

        var endIndex = 0;
        while (endIndex >= 0)
        {
            endIndex = path.IndexOf('.');
            var token = endIndex > 0 ? path.Slice(0, endIndex) : path;
            current?.children.TryGetValue(token.ToString(), out current);
            path = path.Slice(endIndex + 1);
        }

        return current;
    }

    /// <summary>
    /// Returns false at the first missing segment. Reaching a VariableDefinitionIndexer stops the
    /// walk and returns that indexer, ignoring any segments left. For example, "Arr.3" returns Arr
    /// when Arr is an indexer.
    /// </summary>
    internal static bool TryGetChildNode(string path, Node searchNode, out Node? node)
    {
        node = null;
        var names = path.Split('.');
        var currentNode = searchNode;
        for (var i = 0; i < names.Length; i++)
        {
            if (!currentNode.TryGetChildNode(names, i, out Node? childNode))
            {
                return false;
            }

            currentNode = childNode!;
            if (currentNode is VariableDefinitionIndexer)
            {
                break;
            }
        }

        node = currentNode;
        return true;
    }

    /// <summary>
    /// Like the overload above, but passes the control items to each lookup so overrides can choose
    /// children by control values.
    /// </summary>
    internal static bool TryGetChildNode(string path, Node searchNode, IEnumerable<IGenericValueElement> controlItems, out Node? node)
    {
        node = null;
        var names = path.Split('.');
        var currentNode = searchNode;
        for (var i = 0; i < names.Length; i++)
        {
            if (!currentNode.TryGetChildNode(names, i, controlItems, out Node? childNode))
            {
                return false;
            }

            currentNode = childNode!;
            if (currentNode is VariableDefinitionIndexer)
            {
                break;
            }
        }

        node = currentNode;
        return true;
    }

    internal virtual bool TryGetChildNode(string[] names, int index, IEnumerable<IGenericValueElement> controlItems, out Node? node)
    {
        return children.TryGetValue(names[index], out node);
    }

    /// <summary>
    /// Searches all descendants breadth-first and returns the first variable definition with the
    /// id.
    /// </summary>
    internal static bool TryGetChildNode(int id, Node searchNode, out Node? node)
    {
        node = (Node?)searchNode.OfType<IVariableDefinition>().FirstOrDefault(n => n.Id == id);
        return node != null;
    }

    /// <summary>
    /// The root gives "", its direct children give their bare Name, and deeper nodes give a dotted
    /// chain. For example, root→Pack→Var gives "Pack.Var", and the root's name never appears.
    /// </summary>
    private string ComposePath()
    {
        if (Parent == null)
        {
            return "";
        }

        if (Parent.Parent == null)
        {
            return Name!;
        }

        return Parent.ComposePath() + "." + Name;
    }

    /// <summary>
    /// Gathers links from every descendant that has any, leaving out root itself, and then resolves
    /// them all against root.
    /// </summary>
    public static void ResolveLinks(Node root)
    {
        NodeLinksCollection nodeLinksCollection = new();

        foreach (Node child in root.Where(child => child.Links.HasItems))
        {
            nodeLinksCollection.Add(child, child.Links);
        }

        nodeLinksCollection.ResolveLinks(root);
    }

    protected virtual void Expand(IVariableValueIdFactory valueIdFactory)
    {
    }

    internal void ExpandNodes(IVariableValueIdFactory valueIdFactory)
    {
        // The node expands before its children are visited, so children that Expand adds are
        // expanded too.
        Expand(valueIdFactory);
        foreach (var child in children.Values)
        {
            child.ExpandNodes(valueIdFactory);
        }
    }

    /// <summary>
    /// Creates nothing by default, so the subtree of a node without an override is never instanced.
    /// </summary>
    protected virtual IEnumerable<Node> CreateInstance(IVariableValueIdFactory valueIdFactory, Node? parent)
    {
        return [];
    }

    /// <summary>
    /// Each child is instanced once under every instance its parent creates. A node producing two
    /// instances therefore has each child instanced twice.
    /// </summary>
    internal virtual void CreateInstances(IVariableValueIdFactory valueIdFactory, Node? parent = null)
    {
        foreach (var instance in CreateInstance(valueIdFactory, parent))
        {
            foreach (var child in children.Values)
            {
                child.CreateInstances(valueIdFactory, instance);
            }
        }
    }

    /// <summary>
    /// Lazy breadth-first walk. Adding or removing children of a node whose children are being
    /// enumerated throws InvalidOperationException.
    /// </summary>
    public IEnumerator<Node> GetEnumerator()
    {
        Queue<Node> nodeQueue = new();
        foreach (Node child in children.Values)
        {
            nodeQueue.Enqueue(child);
        }

        while (nodeQueue.Count > 0)
        {
            var node = nodeQueue.Dequeue();
            yield return node;
            foreach (Node child in node.children.Values)
            {
                nodeQueue.Enqueue(child);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Subclasses override this to clone as their own type; the base creates a plain Node through
    /// the copy constructor.
    /// </summary>
    public virtual object Clone()
    {
        return new Node(this);
    }

    public override string ToString()
    {
        // With a Kind the result is "Name,Kind", otherwise just the name.
        if (!string.IsNullOrEmpty(Kind))
        {
            return Name + "," + Kind;
        }

        return Name!;
    }
}
