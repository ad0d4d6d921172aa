/*
 * Tree-node contract that both client and session entries extend: a node links to its parent and
 * children, carries selection, default, expansion and removal flags, matches against string
 * arrays, and raises ExpandedChanged.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    /// <summary>
    /// Exposes data for generic hierarchical item
    /// </summary>
    public interface IHierarchicalItem
    {
        IEnumerable<IHierarchicalItem> Children { get; }

        IHierarchicalItem Parent { get; set; }

        bool HasChildren { get; }

        bool HasParent { get; }

        bool IsParentSelected { get; set; }

        bool IsDefault { get; set; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        bool IsRemoved { get; set; }

        bool Contains(string[] predicate);

        void UpdateExpandedState(bool value);

        event EventHandler ExpandedChanged;
    }
}
