using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// UI data item with child items (one of them selected); refresh and cleanup reach the children.
    /// </summary>
    public class HierarchicalUIData : UIDataItem, IHierarchicalUIData
    {
        public HierarchicalUIData()
        {
            IsEnabled = true;
            IsAvailable = true;
        }

        public HierarchicalUIData(Lazy<IEventAggregator> eventAggregator) : base(eventAggregator)
        {
            IsEnabled = true;
            IsAvailable = true;
        }

        public UICollection<UIDataItem> Items { get; } = new UICollection<UIDataItem>();

        public UIDataItem SelectedItem
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        public bool BringIntoView
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Whether the data has an expandable part (e.g. a popup's details).
        /// </summary>
        public bool IsExpandable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Whether the data's expandable part (e.g. a popup's details) is shown.
        /// </summary>
        public bool IsExpanded
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool CanChangeSelection
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public override void Refresh()
        {
            // This item refreshes before its children, in collection order.
            base.Refresh();
            foreach (var item in Items)
            {
                item.Refresh();
            }
        }

        public override void Cleanup()
        {
            foreach (var item in Items)
            {
                item.Cleanup();
            }

            base.Cleanup();
        }
    }
}
