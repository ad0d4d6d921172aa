/*
 * Holds a node's outgoing links as name strings keyed by link type, which NodeLinksCollection
 * reads when turning names into node references; a type with no entry reads as an empty string.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class NodeLinks
{
    private readonly Dictionary<NodeLinkType, string> links = new Dictionary<NodeLinkType, string>();

    public NodeLinks()
    {
    }

    internal NodeLinks(NodeLinks prototype)
        : this()
    {
        // Copies the entries into a new dictionary, so the copy and the prototype can then be
        // changed independently.
        this.links = new Dictionary<NodeLinkType, string>(prototype.links);
    }

    internal string this[NodeLinkType link]
    {
        get
        {
            return this.links.TryGetValue(link, out var value)
                ? value
                : string.Empty;
        }
        set
        {
            this.links[link] = value;
        }
    }

    public bool HasLink(NodeLinkType link)
    {
        // An entry set to null or "" counts as no link, although HasItems still counts that entry.
        return !String.IsNullOrEmpty(this[link]);
    }

    public bool HasItems
    {
        get
        {
            return this.links.Count > 0;
        }
    }

    public object Clone()
    {
        return new NodeLinks(this);
    }
}
