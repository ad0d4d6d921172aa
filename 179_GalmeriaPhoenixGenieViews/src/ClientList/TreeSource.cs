/*
 * Holds the roots of a two-level tree and exposes it to the UI as one flat list. sortableItems
 * keeps the roots, flatItemsCache keeps them in order with the children of expanded roots right
 * after them, and Items shows that cache after the keyword filter is applied. Adding, sorting and
 * filtering rebuild Items from the cache, and an expansion change reaches RefreshExpandedItem
 * through the ExpandedChanged handler that every added root receives; that method lets only one
 * root stay expanded. Uninitialize or Clear detaches those handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public abstract class TreeSource<T> : NotifyPropertyChanged
        where T : class, IHierarchicalItem
    {
        /// <summary>
        /// Used on UI level to monitor sort method
        /// </summary>
        public ColumnSortMethod SortMethod { get; set; }

        public event EventHandler SelectedItemCollapsed = (a, b) => { };

        /// <summary>
        /// Null means no filter; FilterClients sets it, and adding or sorting applies it again.
        /// </summary>
        private string[] filterKeywords;

        /// <summary>
        /// To be used in classes that inherit this.
        /// This is the original collection of hierarchical items
        /// which gets <c>Flattened</c> when required. 
        /// It is sorted and new items are added to it upon insertion.
        /// Filtering doesn't interact with this in any way.
        /// </summary>
        protected readonly List<T> sortableItems;

        public ICommand SortCommand { get; private set; }

        /// <summary>
        /// The Flattened (in preorder) version of <c>sortableItems</c>
        /// </summary>
        protected readonly List<IHierarchicalItem> flatItemsCache;

        /// <summary>
        /// The cache must exist before flattening, and Items is still null at this point, so
        /// UpdateItemsDataSource creates it.
        /// </summary>
        public TreeSource(IEnumerable<T> source)
        {
            flatItemsCache = new List<IHierarchicalItem>();
            sortableItems = new List<T>(source);
            MakeFlatAndAddRange(sortableItems);
            Subscribe(sortableItems);
            SortCommand = new RelayCommand(SortItemsAndUpdateSource);
            UpdateItemsDataSource(flatItemsCache);
        }

        /// <summary>
        /// When sorting is requested and a sort method is set, the whole tree is re-sorted and
        /// rebuilt; otherwise the item's rows are appended to the cache and, if updateSource is
        /// set, Items is reset to the filtered cache.
        /// </summary>
        private void AddNewItem(T item, bool doSort = true, bool updateSource = true)
        {
            sortableItems.Add(item);
            Subscribe(item);

            if (doSort && SortMethod != null)
            {
                SortItemsAndUpdateSource();
            }
            else
            {
                MakeFlatAndAdd(item);
                if (updateSource)
                {
                    IEnumerable<IHierarchicalItem> source = filterKeywords != null
                        ? flatItemsCache.Where(c => c.Contains(filterKeywords))
                        : flatItemsCache;
                    UpdateItemsDataSource(source);
                }
            }
        }

        public void AddRange(IEnumerable<T> newItems)
        {
            // Materialised once because the items are enumerated twice: once to add them and once
            // to flatten them.
            var source = (newItems as T[] ?? newItems.ToArray());

            // No need to sort individual items because we're gonna sort all at once... this only helps avoid multiple control interactions
            foreach (var item in source)
            {
                AddNewItem(item, doSort: false, updateSource: false);
            }

            // Each add above only grew the cache, so Items is brought up to date here in one step.
            if (SortMethod != null)
            {
                SortItemsAndUpdateSource();
            }
            else
            {
                // Without a sort the new rows that pass any active filter are appended to Items
                // directly.
                foreach (var item in Flatten(source))
                {
                    if (filterKeywords == null || item.Contains(filterKeywords))
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        public void Add(T item)
        {
            AddNewItem(item);
        }

        public void Clear()
        {
            // Handlers are detached before the list is emptied, while the roots are still
            // reachable.
            Unsubscribe(sortableItems);
            sortableItems.Clear();
            flatItemsCache.Clear();
            UpdateItemsDataSource(flatItemsCache);
        }

        private void Subscribe(IEnumerable<IHierarchicalItem> source)
        {
            foreach (var item in source)
            {
                Subscribe(item);
            }
        }

        private void Subscribe(IHierarchicalItem item)
        {
            item.ExpandedChanged += OnItemExpandedChanged;
        }

        private void Unsubscribe(IEnumerable<T> source)
        {
            foreach (var item in source)
            {
                Unsubscribe(item);
            }
        }

        private void Unsubscribe(T item)
        {
            item.ExpandedChanged -= OnItemExpandedChanged;
        }

        private void OnItemExpandedChanged(object sender, EventArgs e)
        {
            // Only roots get this handler, so the sender is a T.
            var value = (T)sender;
            RefreshExpandedItem(value);
        }

        public void Uninitialize()
        {
            Unsubscribe(sortableItems);
        }

        public UICollection<object> Items
        {
            get => GetBackingValue<UICollection<object>>();
            private set => SetBackingValue(value);
        }

        public IList SelectedItems
        {
            get => GetBackingValue<IList>();
            set
            {
                SetBackingValue(value);
                SetSelection(value);
            }
        }

        public object SelectedItem
        {
            get => GetBackingValue<object>();
            set
            {
                SetBackingValue(value);
                SelectedItemAdditionalLogic(value);
            }
        }

        protected virtual void SelectedItemAdditionalLogic(object value) { }

        public void FilterClients(string searchText)
        {
            // Keywords are split on single spaces; when there is no text, the filter is cleared
            // and the whole cache is shown.
            if (!string.IsNullOrEmpty(searchText))
            {
                filterKeywords = searchText.Split(' ').ToArray();
                var source = flatItemsCache.Where(c => c.Contains(filterKeywords));
                UpdateItemsDataSource(source);
            }
            else
            {
                filterKeywords = null;
                UpdateItemsDataSource(flatItemsCache);
            }
        }

        /// <summary>
        /// Deselects every selected row, remembering the parent of the last one, collapses all
        /// other roots through UpdateExpandedState, and removes all child rows from both the cache
        /// and Items. If item is expanded and present in both lists, its children are inserted
        /// right after it in each; e.g. a root at cache index 3 and Items index 1 with two children
        /// puts them at 4, 5 and 2, 3, regardless of the filter. When the last selected row was a
        /// child, its parent is passed to SelectedItemAdditionalLogic and SelectedItemCollapsed is
        /// raised.
        /// </summary>
        public void RefreshExpandedItem(IHierarchicalItem item)
        {
            IHierarchicalItem parent = null;

            if (SelectedItems != null)
            {
                foreach (IHierarchicalItem selected in SelectedItems)
                {
                    selected.IsSelected = false;
                    parent = selected.Parent;
                }
            }

            foreach (var i in sortableItems)
            {
                if (item != i)
                {
                    i.UpdateExpandedState(false);
                }
            }

            var toBeRemoved = flatItemsCache.Where(i => i.HasParent).ToList();
            foreach (var child in toBeRemoved)
            {
                flatItemsCache.Remove(child);
            }

            Items.RemoveRange(toBeRemoved);

            if (item.IsExpanded)
            {
                var index = flatItemsCache.IndexOf(item);
                var uiIndex = Items.IndexOf(item);

                if (item.HasChildren && index > -1 && uiIndex > -1)
                {
                    foreach (var child in item.Children)
                    {
                        flatItemsCache.Insert(++index, child);
                        Items.Insert(++uiIndex, child);
                    }
                }
            }

            if (parent == null) { return; }

            SelectedItemAdditionalLogic(parent);
            SelectedItemCollapsed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Null input gives an empty list. Only one level is added: each root, followed by its
        /// children if the root is expanded.
        /// </summary>
        private static IEnumerable<IHierarchicalItem> Flatten(IEnumerable<T> newItems)
        {
            List<IHierarchicalItem> list = new List<IHierarchicalItem>();
            if (newItems == null)
            {
                return list;
            }

            foreach (var item in newItems)
            {
                Flatten(list, item);
            }

            return list;
        }

        private static void Flatten(ICollection<IHierarchicalItem> list, T item)
        {
            list.Add(item);
            if (item.IsExpanded && item.HasChildren)
            {
                foreach (var child in item.Children)
                {
                    list.Add(child);
                }
            }
        }

        private void SortItemsAndUpdateSource()
        {
            // The comparer comes from the current sort column and direction, so SortMethod must be
            // set before this runs.
            var sortingStrategy = ClientListSortingStrategyFactory.Get(SortMethod.SortMemberPath, SortMethod.SortDirection);
            sortableItems.Sort(sortingStrategy.Compare); // the comparer is an IComparer<IClientData> (and IComparer): its object overload sorts the T items

            // The cache is rebuilt from scratch so that each root's child rows follow it in the
            // new order.
            flatItemsCache.Clear();
            MakeFlatAndAddRange(sortableItems);

            IEnumerable<IHierarchicalItem> source = filterKeywords != null
                ? flatItemsCache.Where(c => c.Contains(filterKeywords))
                : flatItemsCache;
            UpdateItemsDataSource(source);
        }

        private void MakeFlatAndAddRange(IEnumerable<T> source)
        {
            foreach (var item in Flatten(source))
            {
                flatItemsCache.Add(item);
            }
        }

        private void MakeFlatAndAdd(T item)
        {
            Flatten(flatItemsCache, item);
        }

        /// <summary>
        /// The first call creates Items; later calls reset the same collection instance in place.
        /// </summary>
        protected void UpdateItemsDataSource(IEnumerable<IHierarchicalItem> source)
        {
            if (Items == null)
            {
                Items = new UICollection<object>(source);
            }
            else
            {
                Items.Reset(source);
            }
        }

        /// <summary>
        /// Clears IsSelected on every cached row, then sets it on each given entry; marking stops
        /// at the first entry that is not an IHierarchicalItem, and a null list leaves every row
        /// deselected.
        /// </summary>
        private void SetSelection(IList value)
        {
            foreach (var item in flatItemsCache)
            {
                item.IsSelected = false;
            }

            if (value == null)
            {
                return;
            }

            foreach (var item in value)
            {
                if (!(item is IHierarchicalItem hierarchicalItem))
                {
                    break;
                }

                hierarchicalItem.IsSelected = true;
            }
        }
    }
}
