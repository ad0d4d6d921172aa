/*
 * Merges two trimmer-backed UI data objects into one sorted, selectable list. Subclasses must
 * assign Trimmer1 and Trimmer2 before Initialize or the event methods are called. Initialize
 * initializes both trimmers and marks this object available and enabled only when both are. It
 * then merges their items through the lazily resolved sorting service and picks the selection from
 * the merged list.
 */
using Prism;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Class for handling multiple trimmers in the same UI setting.
    /// </summary>
    public abstract class MultiTrimmerBasedHierarchicalUIData : HierarchicalUIData, IInitializing
    {
        protected MultiTrimmerBasedHierarchicalUIData(Lazy<ISortingService> sortingService)
        {
            SortingService = sortingService;
        }

        protected TrimmerBasedHierarchicalUIData Trimmer1 { get; set; }
        protected TrimmerBasedHierarchicalUIData Trimmer2 { get; set; }

        public virtual void Initialize()
        {
            Trimmer1.Initialize();
            Trimmer2.Initialize();
            this.IsAvailable = Trimmer1.IsAvailable && Trimmer2.IsAvailable;
            this.IsEnabled = Trimmer1.IsEnabled && Trimmer2.IsEnabled;
            // Items must be filled before SetSelectedItem runs, because the selection is looked up
            // in Items.
            SetAndSortItems();
            SetSelectedItem();
        }

        public void Reinitialize()
        {
            Initialize();
        }

        public void SubscribeToEvents()
        {
            Trimmer1.SubscribeToEvents();
            Trimmer2.SubscribeToEvents();
        }

        public void UnsubscribeFromEvents()
        {
            Trimmer1.UnsubscribeFromEvents();
            Trimmer2.UnsubscribeFromEvents();
        }

        protected virtual string SortingContext => null;

        protected Lazy<ISortingService> SortingService { get; }

        protected virtual void SetAndSortItems()
        {
           var unsortedItems = new UICollection<UIDataItem>();
           unsortedItems.AddRange(Trimmer1.Items);
           unsortedItems.AddRange(Trimmer2.Items);
           var sorted = GetSortedItems(unsortedItems);
           Items.Reset(sorted);
        }

        protected virtual UIDataItem[] GetSortedItems(UICollection<UIDataItem> unsortedItems)
        {
            // An empty list is returned without touching SortingService.Value, so the lazy sorting
            // service is never created when neither trimmer has items.
            if (unsortedItems.Count == 0)
            {
                return unsortedItems.ToArray();
            }
            
            // Items are sorted by Id within SortingContext, which is null unless a subclass
            // overrides it.
            return SortingService.Value.Sort(SortingContext, unsortedItems, item => item.Id, null, false).ToArray();
        }

        protected virtual void SetSelectedItem()
        {
            // Trimmer1's selection wins and Trimmer2's is tried only when no merged item matches
            // it; if neither matches, SelectedItem ends up null.
            SelectedItem = Items.FirstOrDefault(c => c.Id == Trimmer1.SelectedItem.Id);
            if (SelectedItem == null)
            {
                SelectedItem = Items.FirstOrDefault(c => c.Id == Trimmer2.SelectedItem.Id);
            }
        }
    }
}
