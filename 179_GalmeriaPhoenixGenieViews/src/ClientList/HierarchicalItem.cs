/*
 * Base for rows in a two-level client list tree, keeping selection, expansion and the parent link.
 * Most flags are stored through the base's backing-value helpers. Expansion keeps its own field so
 * it can be set with or without raising ExpandedChanged, the event a TreeSource listens to in
 * order to rebuild its visible rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public abstract class HierarchicalItem : PhoenixLanguageAwareBase, IHierarchicalItem
    {
        private bool isExpanded;
        /// <summary>
        /// The empty handler lets RaiseExpandedChanged invoke the event without a null check.
        /// </summary>
        public event EventHandler ExpandedChanged = (sender, e) => {};
        public bool IsDefault
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Setting selection also pushes it to already loaded children through
        /// SetIsParentSelectedForLoadedChildren, which each subclass implements.
        /// </summary>
        public virtual bool IsSelected
        {
            get => GetBackingValue<bool>();
            set
            {
                SetBackingValue(value);
                SetIsParentSelectedForLoadedChildren(value);
            }
        }

        /// <summary>
        /// Gets or sets whether the parent item is selected. 
        /// This is used for coloring the "leaf" item of a hierarchy such as a Session item which itself is not selectable.
        /// </summary>
        public bool IsParentSelected
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets whether the item is removed.
        /// </summary>
        public bool IsRemoved
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public virtual bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Assigning the current value does nothing, so ExpandedChanged fires only on a
                // real change.
                if (isExpanded == value)
                {
                    return;
                }

                isExpanded = value;
                RaisePropertyChanged(propertyName: nameof(IsExpanded));
                RaiseExpandedChanged();
            }
        }

        /// <summary>
        /// Sets the state without the equality check and without ExpandedChanged; TreeSource uses
        /// it to collapse the other roots while it handles one root's event, which avoids
        /// re-entering that handler.
        /// </summary>
        public void UpdateExpandedState(bool value)
        {
            isExpanded = value;
            RaisePropertyChanged(nameof(IsExpanded), nameof(UpdateExpandedState));
        }

        public IHierarchicalItem Parent
        {
            get => GetBackingValue<IHierarchicalItem>();
            set => SetBackingValue(value);
        }

        public virtual bool HasChildren => Children != null && Children.Any();

        public virtual bool HasParent => Parent != null;
        public abstract IEnumerable<IHierarchicalItem> Children { get; }

        public abstract bool Contains(string[] predicate);

        protected abstract void SetIsParentSelectedForLoadedChildren(bool isSelected);
        [LanguageChangeAware]
        public virtual string Description { get; } = null;

        private void RaiseExpandedChanged()
        {
            ExpandedChanged(this, EventArgs.Empty);
        }
    }
}
