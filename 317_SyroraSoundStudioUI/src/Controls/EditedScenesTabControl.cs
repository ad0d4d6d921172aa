/*
 * A TabControl whose tabs can be reordered by dragging one tab onto another, and which reports
 * through HasHiddenTabItems whether the tabs' summed widths exceed the control's width. Once
 * containers exist, each item's TabItem is recorded in a dictionary and wired to drag, mouse and
 * size handlers; items that leave are unwired and removed from the dictionary. A left press
 * records a point, and a move beyond DragThreshold starts DoDragDrop with the selected tab. Drag
 * enter and over set DroppingBefore or DroppingAfter on the target's ISceneEditorVm, and a drop
 * clears them and shifts the dragged item within ItemsSource, which must be an IList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor;

namespace Syrora.SoundStudio.UI.Controls
{
    [TemplatePart(Name = "PART_HeaderContainer", Type = typeof (FrameworkElement))]
    public sealed class EditedScenesTabControl : TabControl
    {
        public static readonly DependencyProperty OverflowPanelTemplateProperty =
            DependencyProperty.Register(
                "OverflowPanelTemplate",
                typeof (DataTemplate),
                typeof (EditedScenesTabControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty AddSceneTemplateProperty =
            DependencyProperty.Register(
                "AddSceneTemplate",
                typeof (DataTemplate),
                typeof (EditedScenesTabControl),
                new PropertyMetadata(null));

        /// <summary>
        /// The key is kept private so only this control can set the flag. AffectsMeasure re-runs
        /// measure when it changes.
        /// </summary>
        private static readonly DependencyPropertyKey HasHiddenTabItemsPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "HasHiddenTabItems",
                typeof (bool),
                typeof (EditedScenesTabControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty HasHiddenTabItemsProperty =
            HasHiddenTabItemsPropertyKey.DependencyProperty;

        static EditedScenesTabControl()
        {
            // The default style is looked up by this type, not by TabControl.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(EditedScenesTabControl), 
                new FrameworkPropertyMetadata(typeof (EditedScenesTabControl)));
        }

        /// <summary>
        /// Minimum pointer travel, in the units returned by GetPosition, before a press turns into
        /// a drag.
        /// </summary>
        private const double DragThreshold = 5.0;
        /// <summary>
        /// Maps each data item to its wired container. Add throws on a duplicate item, and
        /// HandleOldItems throws for an item that was never recorded.
        /// </summary>
        private readonly Dictionary<object, TabItem> tabItems = new Dictionary<object, TabItem>();

        /// <summary>
        /// A null value means no drag may start. It is cleared on mouse leave, on left button up,
        /// on a non-left or captured press, and just before a drag begins.
        /// </summary>
        private Point? origMouseDownPoint;
        /// <summary>
        /// Stays false until the generator first reports ContainersGenerated. Until then
        /// HandleNewItems and HandleOldItems do nothing, because there are no containers to wire.
        /// </summary>
        private bool itemsInitialized;

        public EditedScenesTabControl()
        {
            ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
            ItemContainerGenerator.ItemsChanged += OnItemContainerGeneratorItemsChanged;
        }

        public DataTemplate OverflowPanelTemplate
        {
            get { return (DataTemplate) GetValue(OverflowPanelTemplateProperty); }
            set { SetValue(OverflowPanelTemplateProperty, value); }
        }

        public DataTemplate AddSceneTemplate
        {
            get { return (DataTemplate) GetValue(AddSceneTemplateProperty); }
            set { SetValue(AddSceneTemplateProperty, value); }
        }

        public bool HasHiddenTabItems
        {
            get { return (bool) GetValue(HasHiddenTabItemsProperty); }
            private set { SetValue(HasHiddenTabItemsPropertyKey, value); }
        }
        
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            // The width the base measure produced is the limit that the tab widths are compared
            // against.
            UpdateHiddenTabsProperties(size.Width);
            return size;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Containers of the old source are unwired before those of the new source are wired.
            HandleOldItems(oldValue);
            HandleNewItems(newValue);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            origMouseDownPoint = null;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            origMouseDownPoint = null;
        }

        /// <summary>
        /// Wiring runs before the base call. On Reset both OldItems and NewItems are normally null,
        /// so every item recorded in the dictionary is released instead.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HandleNewItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    HandleOldItems(e.OldItems);
                    HandleNewItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    HandleOldItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // The keys are copied into a list because HandleOldItems removes entries from
                    // the dictionary while iterating, which would break enumeration of the live
                    // Keys collection.
                    HandleOldItems(new List<object>(tabItems.Keys));
                    HandleNewItems(e.NewItems);
                    break;
            }

            base.OnItemsChanged(e);
        }

        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // The flag makes this initial wiring of all current items run only once, on the first
            // ContainersGenerated status.
            if(!itemsInitialized && ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                itemsInitialized = true;
                HandleNewItems(Items);
            }
        }

        private void OnItemContainerGeneratorItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            // Uses the last rendered width, since this runs outside a measure pass.
            UpdateHiddenTabsProperties(RenderSize.Width);
        }

        /// <summary>
        /// Sums ActualWidth in item order and stops at the first overflow. With a limit of 300 and
        /// tabs of 120, 120 and 80, the sum reaches 320 on the third tab and the flag becomes true.
        /// Items that are FrameworkElements count directly, and items without a FrameworkElement
        /// container are skipped.
        /// </summary>
        private void UpdateHiddenTabsProperties(double maxWidth)
        {
            ItemContainerGenerator generator = ItemContainerGenerator;
            // The flag is false whenever containers are not ready or there are no items.
            if(generator == null || generator.Status != GeneratorStatus.ContainersGenerated)
            {
                HasHiddenTabItems = false;
                return;
            }

            if(Items.Count < 1)
            {
                HasHiddenTabItems = false;
                return;
            }

            bool hasHiddenTabItems = false;
            double totalWidth = 0;
            foreach(object item in Items)
            {
                var element = item as FrameworkElement;
                if(element == null)
                {
                    element = generator.ContainerFromItem(item) as FrameworkElement;
                    if(element == null)
                    {
                        continue;
                    }
                }

                totalWidth += element.ActualWidth;
                if(totalWidth > maxWidth)
                {
                    hasHiddenTabItems = true;
                    break;
                }
            }

            HasHiddenTabItems = hasHiddenTabItems;
        }

        private void HandleNewItems(IEnumerable newItems)
        {
            if(!itemsInitialized)
                return;

            if(newItems == null)
                return;

            foreach(object item in newItems)
            {
                // The cast requires that the item already has a generated container and that it is
                // a TabItem.
                var itemContainer = (TabItem)ItemContainerGenerator.ContainerFromItem(item);
                // AllowDrop lets the tab receive the drag and drop events wired below.
                itemContainer.AllowDrop = true;
                tabItems.Add(item, itemContainer);

                itemContainer.Drop += OnTabItemDrop;
                itemContainer.PreviewDragEnter += OnTabItemPreviewDragEnter;
                itemContainer.PreviewDragOver += OnTabItemPreviewDragOver;
                itemContainer.PreviewDragLeave += TabItemOnPreviewDragLeave;
                itemContainer.PreviewMouseMove += OnTabItemPreviewMouseMove;
                itemContainer.PreviewMouseDown += OnTabItemPreviewMouseDown;
                // A tab width change can change whether tabs overflow.
                itemContainer.SizeChanged += OnTabItemSizeChanged;
            }
        }

        private void HandleOldItems(IEnumerable oldItems)
        {
            if(!itemsInitialized)
                return;

            if(oldItems == null)
                return;
            
            foreach(object item in oldItems)
            {
                var itemContainer = tabItems[item];
                itemContainer.Drop -= OnTabItemDrop;
                itemContainer.PreviewDragEnter -= OnTabItemPreviewDragEnter;
                itemContainer.PreviewDragOver -= OnTabItemPreviewDragOver;
                itemContainer.PreviewDragLeave -= TabItemOnPreviewDragLeave;
                itemContainer.PreviewMouseMove -= OnTabItemPreviewMouseMove;
                itemContainer.PreviewMouseDown -= OnTabItemPreviewMouseDown;
                itemContainer.SizeChanged -= OnTabItemSizeChanged;

                tabItems.Remove(item);
            }
        }

        private void OnTabItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left press while nothing holds mouse capture can start a drag. Any other
            // press cancels a pending one.
            if(e.ChangedButton != MouseButton.Left || Mouse.Captured != null)
            {
                origMouseDownPoint = null;
                return;
            }

            // Recorded relative to this control, the same reference used in the mouse-move check.
            origMouseDownPoint = e.GetPosition(this);
        }

        private void OnTabItemPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(Mouse.PrimaryDevice.LeftButton != MouseButtonState.Pressed || !origMouseDownPoint.HasValue)
            {
                return;
            }

            // The drag source is the selected tab's container, not the tab under the pointer, and
            // nothing happens if there is no selection.
            DependencyObject item = ItemContainerGenerator.ContainerFromIndex(SelectedIndex);
            if(item == null)
            {
                return;
            }

            Point curPos = e.GetPosition(this);
            // For example, a press at (10,10) and a move to (13,14) is exactly 5 and does not
            // start a drag, while a move to (14,14) is about 5.66 and does.
            if(Math.Abs((curPos - origMouseDownPoint.Value).Length) > DragThreshold)
            {
                // The point is cleared first because DoDragDrop runs until the drag ends, so
                // starting another drag needs a fresh press.
                origMouseDownPoint = null;
                // The TabItem is the data, and the drop and drag-over handlers read it back by the
                // type TabItem.
                DragDrop.DoDragDrop(item, item, DragDropEffects.Move);
            }
        }

        // Drop
        private void OnTabItemDrop(object sender, DragEventArgs e)
        {
            // The drop is handled only when the event's Source is itself a TabItem.
            var targetTabItem = e.Source as TabItem;
            if(targetTabItem == null)
                return;

            var droppedTabItem = e.Data.GetData(typeof (TabItem)) as TabItem;
            if(droppedTabItem == null)
                return;

            if(targetTabItem.Equals(droppedTabItem))
                return;

            // The cast requires each tab's Content to implement ISceneEditorVm. The indicators are
            // cleared before any move happens.
            var targetObject = (ISceneEditorVm)targetTabItem.Content;
            targetObject.DroppingAfter = false;
            targetObject.DroppingBefore = false;

            int indexDropToo = this.Items.IndexOf(droppedTabItem.Content);
            int indexDropOn = this.Items.IndexOf(targetTabItem.Content);

            // This throws when ItemsSource is not an IList, including when items were added
            // directly and ItemsSource is null.
            var itemsSource = ItemsSource as IList;
            if(itemsSource == null)
            {
                throw new NotSupportedException("The control currently doesn't support this type of collection. You can try to modify it accordingly.");
            }

            // Moves the dragged item forward one place per step. In [A,B,C,D,E], dragging B onto D
            // moves C and then D back one place each, giving [A,C,D,B,E]. Each step is a RemoveAt
            // followed by an Insert on the source.
            if(indexDropToo < indexDropOn)
            {
                for(int i = indexDropToo + 1; i <= indexDropOn; i++)
                {
                    object item = itemsSource[i];
                    itemsSource.RemoveAt(i);
                    itemsSource.Insert(i - 1, item);
                }
            }
            else
            {
                // Moves the dragged item backward. In [A,B,C,D,E], dragging D onto B gives
                // [A,D,B,C,E].
                for(int i = indexDropToo - 1; i >= indexDropOn; i--)
                {
                    object item = itemsSource[i];
                    itemsSource.RemoveAt(i);
                    itemsSource.Insert(i + 1, item);
                }
            }
        }

        private void OnTabItemPreviewDragEnter(object sender, DragEventArgs e)
        {
            HandleTabItemPreviewDragEnterOrOver(e);
        }

        private void OnTabItemPreviewDragOver(object sender, DragEventArgs e)
        {
            HandleTabItemPreviewDragEnterOrOver(e);
        }

        private void HandleTabItemPreviewDragEnterOrOver(DragEventArgs e)
        {
            // Handled is reset first, and it becomes true only when both the target and the
            // dragged data are TabItems. Other drags are left to continue routing.
            e.Handled = false;
            if(!e.Data.GetDataPresent(typeof(TabItem)))
            {
                e.Effects = DragDropEffects.None;
            }

            var targetTabItem = e.Source as TabItem;
            if(targetTabItem == null)
                return;

            var droppedTabItem = e.Data.GetData(typeof (TabItem)) as TabItem;
            if(droppedTabItem == null)
                return;

            e.Handled = true;

            if(targetTabItem.Equals(droppedTabItem))
                return;

            int indexDropToo = Items.IndexOf(droppedTabItem.Content);
            int indexDropOn = Items.IndexOf(targetTabItem.Content);

            var targetObject = (ISceneEditorVm)targetTabItem.Content;
            // A drag from an earlier tab marks the target with DroppingAfter, and any other drag
            // marks it with DroppingBefore. This matches where the drop will place the item.
            if(indexDropToo < indexDropOn)
            {
                targetObject.DroppingAfter = true;
            }
            else
            {
                targetObject.DroppingBefore = true;
            }
        }

        private void TabItemOnPreviewDragLeave(object sender, DragEventArgs e)
        {
            var targetTabItem = e.Source as TabItem;
            if(targetTabItem == null)
                return;

            // Leaving a tab clears both indicators that drag enter or drag over may have set on
            // it.
            var targetObject = (ISceneEditorVm)targetTabItem.Content;
            targetObject.DroppingAfter = false;
            targetObject.DroppingBefore = false;
        }

        private void OnTabItemSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height changes cannot affect the width sum, so they are ignored.
            if(e.WidthChanged)
            {
                UpdateHiddenTabsProperties(RenderSize.Width);
            }
        }
    }
}
