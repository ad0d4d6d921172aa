/*
 * A ListBox that uses HeaderedCommandSelectorItem containers and lays a shared header and gap
 * separators over the visible PART_SeparatedItem elements inside them during each arrange pass.
 * Loading, item changes and unloading hook and unhook each container's SizeChanged, which forces a
 * new arrange whenever an item resizes. ArrangeOverride sets the PART_Header margin to span the
 * separated elements and sizes one adorner-hosted separator per element to fill the gap to the
 * next one. Separator controls and their adorners are cached across arranges and removed again
 * when items are deinitialized.
 */
namespace Galmeria.Phoenix.CommonUI {
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Both parts are looked up by name in the visual tree on every arrange, not fetched in
	/// OnApplyTemplate, so PART_SeparatedItem may occur once in each of several item containers.
	/// </summary>
	[TemplatePart(Name = PartHeader, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = PartSeparatedItem, Type = typeof(FrameworkElement))]
	public class HeaderedCommandSelector : ListBox {
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(HeaderedCommandSelector), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderContentTemplateProperty = DependencyProperty.Register(nameof(HeaderContentTemplate), typeof(DataTemplate), typeof(HeaderedCommandSelector), new PropertyMetadata(null));
		public static readonly DependencyProperty SeparatorTemplateProperty = DependencyProperty.Register(nameof(SeparatorTemplate), typeof(ControlTemplate), typeof(HeaderedCommandSelector), new PropertyMetadata(null));

		/// <summary>
		/// Binds two-way by default, so a binding on Value writes changes back to its source
		/// without an explicit Mode.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(HeaderedCommandSelector), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		
		public static readonly DependencyProperty IncreaseCommandProperty = DependencyProperty.Register(nameof(IncreaseCommand), typeof(ICommand), typeof(HeaderedCommandSelector), new PropertyMetadata(null));
		/// <summary>
		/// Defaults to true; when false, OnPreviewKeyDown swallows every key press.
		/// </summary>
		public static readonly DependencyProperty AllowKeyboardNavigationProperty = DependencyProperty.Register(nameof(AllowKeyboardNavigation), typeof(bool), typeof(HeaderedCommandSelector), new PropertyMetadata(true));
		public static readonly DependencyProperty DecreaseCommandProperty = DependencyProperty.Register(nameof(DecreaseCommand), typeof(ICommand), typeof(HeaderedCommandSelector), new PropertyMetadata(null));
		public static readonly DependencyProperty CommitValueCommandProperty = DependencyProperty.Register(nameof(CommitValueCommand), typeof(ICommand), typeof(HeaderedCommandSelector), new PropertyMetadata(null));
		/// <summary>
		/// Defaults to false, so right-button presses are swallowed unless this is set.
		/// </summary>
		public static readonly DependencyProperty AllowRightMouseButtonEventsProperty = DependencyProperty.Register(nameof(AllowRightMouseButtonEvents), typeof(bool), typeof(HeaderedCommandSelector), new PropertyMetadata(false));

		private const string PartHeader = "PART_Header";
		private const string PartSeparatedItem = "PART_SeparatedItem";

		public object Header {
			get {
				return GetValue(HeaderProperty);
			}
			set {
				SetValue(HeaderProperty, value);
			}
		}

		public DataTemplate HeaderContentTemplate {
			get {
				return (DataTemplate)GetValue(HeaderContentTemplateProperty);
			}
			set {
				SetValue(HeaderContentTemplateProperty, value);
			}
		}

		public ControlTemplate SeparatorTemplate {
			get {
				return (ControlTemplate)GetValue(SeparatorTemplateProperty);
			}
			set {
				SetValue(SeparatorTemplateProperty, value);
			}
		}

		public double Value {
			get {
				return (double)GetValue(ValueProperty);
			}
			set {
				SetValue(ValueProperty, value);
			}
		}

		public ICommand IncreaseCommand {
			get {
				return (ICommand)GetValue(IncreaseCommandProperty);
			}
			set {
				SetValue(IncreaseCommandProperty, value);
			}
		}

		public bool AllowKeyboardNavigation {
			get {
				return (bool)GetValue(AllowKeyboardNavigationProperty);
			}
			set {
				SetValue(AllowKeyboardNavigationProperty, value);
			}
		}

		public ICommand DecreaseCommand {
			get {
				return (ICommand)GetValue(DecreaseCommandProperty);
			}
			set {
				SetValue(DecreaseCommandProperty, value);
			}
		}

		public ICommand CommitValueCommand {
			get {
				return (ICommand)GetValue(CommitValueCommandProperty);
			}
			set {
				SetValue(CommitValueCommandProperty, value);
			}
		}

		public bool AllowRightMouseButtonEvents {
			get {
				return (bool)GetValue(AllowRightMouseButtonEventsProperty);
			}
			set {
				SetValue(AllowRightMouseButtonEventsProperty, value);
			}
		}

		/// <summary>
		/// One separator per separated element, created lazily by GetSeparatorControl;
		/// DeinitializeItems clears the whole map, so the next arrange builds new ones.
		/// </summary>
		private readonly IDictionary<FrameworkElement, Control> separatedItemSeparators = new Dictionary<FrameworkElement, Control>();
		/// <summary>
		/// Keyed by item, so equal items share one entry and the container registered last wins.
		/// </summary>
		private readonly IDictionary<object, HeaderedCommandSelectorItem> itemContainers = new Dictionary<object, HeaderedCommandSelectorItem>();
		/// <summary>
		/// Keyed by the container holding the separated element, so DeinitializeItem can take the
		/// adorner off the layer when that item goes away.
		/// </summary>
		private readonly IDictionary<HeaderedCommandSelectorItem, ContentPresenterAdorner> containerAdorners = new Dictionary<HeaderedCommandSelectorItem, ContentPresenterAdorner>();
		/// <summary>
		/// Snapshot taken at the end of InitializeItems; teardown walks it because after a Reset,
		/// Items already holds the new content.
		/// </summary>
		private IList<object> itemsCopy;

		public HeaderedCommandSelector() {
			Loaded += HeaderedCommandSelectorLoaded;
			Unloaded += HeaderedCommandSelectorUnloaded;
		}

		private void HeaderedCommandSelectorLoaded(object sender, RoutedEventArgs e) {
			InitializeItems();
		}

		private void HeaderedCommandSelectorUnloaded(object sender, RoutedEventArgs e) {
			DeinitializeItems();
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e) {
			base.OnItemsChanged(e);

			// A Reset carries no OldItems, so everything is torn down from the snapshot and
			// rebuilt from the current Items.
			if (e.Action == NotifyCollectionChangedAction.Reset) {
				DeinitializeItems();
				InitializeItems();

				return;
			}

			if (e.NewItems != null) {
				foreach (var newItem in e.NewItems) {
					// If the container is not generated yet, InitializeItem returns and the item
					// stays unregistered.
					InitializeItem(Items.IndexOf(newItem));
				}
			}

			if (e.OldItems != null) {
				foreach (var oldItem in e.OldItems) {
					DeinitializeItem(oldItem);
				}
			}
		}

		/// <summary>
		/// Marking the tunneling event handled also marks the bubbling KeyDown, so ListBox's
		/// arrow-key selection does not run.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			if (AllowKeyboardNavigation) {
				base.OnPreviewKeyDown(e);
			} else {
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handled here, the bubbling right-button event reaches only handlers registered for
		/// handled events, so items do not react to it.
		/// </summary>
		protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e) {
			if (!AllowRightMouseButtonEvents) {
				e.Handled = true;
			} else {
				base.OnPreviewMouseRightButtonDown(e);
			}
		}

		protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e) {
			if (!AllowRightMouseButtonEvents) {
				e.Handled = true;
			} else {
				base.OnPreviewMouseRightButtonUp(e);
			}
		}

		private void InitializeItems() {

			for (var i = 0; i < Items.Count; i++) {
				InitializeItem(i);
			}

			itemsCopy = Items.Cast<object>().ToList();
		}

		/// <summary>
		/// Only existing containers of type HeaderedCommandSelectorItem are registered; a null from
		/// the generator or another container type is skipped.
		/// </summary>
		private void InitializeItem(int i) {
			var container = ItemContainerGenerator.ContainerFromIndex(i) as HeaderedCommandSelectorItem;

			if (container == null) {
				return;
			}

			container.Index = i;
			container.SizeChanged += ItemContainerSizeChanged;
			itemContainers[Items[i]] = container;

			//Must be done because the visual tree wasn't updated during initialization yet. ( SSW-224)
			InvalidateArrange();
		}

		private void DeinitializeItems() {
			if (itemsCopy != null) {
				foreach (var item in itemsCopy) {
					DeinitializeItem(item);
				}

				itemsCopy = null;
			}

			separatedItemSeparators.Clear();
		}

		/// <summary>
		/// Unhooking SizeChanged keeps a removed container from forcing further arranges of this
		/// selector.
		/// </summary>
		private void DeinitializeItem(object item) {
			if (itemContainers.ContainsKey(item)) {
				var itemContainer = itemContainers[item];

				if (itemContainer != null) {
					itemContainer.SizeChanged -= ItemContainerSizeChanged;

					if (containerAdorners.ContainsKey(itemContainer)) {
						var adornerLayer = AdornerLayer.GetAdornerLayer(itemContainer);

						if (adornerLayer != null) {
							adornerLayer.Remove(containerAdorners[itemContainer]);
							containerAdorners.Remove(itemContainer);
						}
					}
				}

				itemContainers.Remove(item);
			}
		}

		/// <summary>
		/// A container's new size can move the separated elements, so the header margin and
		/// separator widths must be recomputed.
		/// </summary>
		private void ItemContainerSizeChanged(object sender, SizeChangedEventArgs e) {
			InvalidateArrange();
		}

		protected override DependencyObject GetContainerForItemOverride() {
			return new HeaderedCommandSelectorItem();
		}

		/// <summary>
		/// Items that already are HeaderedCommandSelectorItem are used directly; any other item
		/// gets wrapped by GetContainerForItemOverride.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is HeaderedCommandSelectorItem;
		}

		protected override Size ArrangeOverride(Size arrangeBounds) {
			arrangeBounds = base.ArrangeOverride(arrangeBounds);

			// SingleOrDefault throws if more than one PART_Header is found in the visual subtree.
			var headerElement = this.FindVisualChildren(PartHeader).SingleOrDefault();
			// Collapsed elements take no layout space, so they are left out of the header span and
			// of separator sizing.
			var separatedElements = this.FindVisualChildren(PartSeparatedItem).Where(element => element.Visibility != Visibility.Collapsed).ToList();

			if (headerElement != null && separatedElements.Count > 0) {
				double horizontalOffset = 0;
				// The left margin is the first separated element's X within the first container,
				// e.g. an element at X = 12 gives a 12-pixel left margin.
				var firstContainer = ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
				if (firstContainer != null) {
					var offset = separatedElements[0].TransformToVisual(firstContainer).Transform(new Point());
					horizontalOffset = offset.X;
				}

				double width = 0;
				// The right margin is the space after the last separated element in the last
				// container: width 100, element width 30 at X = 50 gives 100 - 30 - 50 = 20.
				var lastContainer = ItemContainerGenerator.ContainerFromIndex(Items.Count - 1) as FrameworkElement;
				if (lastContainer != null) {
					var offset = separatedElements.Last().TransformToVisual(lastContainer).Transform(new Point());
					width = lastContainer.ActualWidth - separatedElements.Last().ActualWidth - offset.X;
				}

				headerElement.Margin = new Thickness(horizontalOffset, headerElement.Margin.Top, width, headerElement.Margin.Bottom);

			}

			// Nothing follows the last separated element, so its separator is hidden, including
			// one left visible by an earlier arrange when the set changed.
			if (separatedElements.Count > 0) {
				var separatorContent = separatedElements.Last().FindVisualParent<HeaderedCommandSelectorItem>();
				var separatorControl = GetSeparatorControl(separatedElements.Last(), separatorContent);

				if (separatorControl != null) {
					separatorControl.Visibility = Visibility.Collapsed;
				}
			}

			if (separatedElements.Count > 1 && SeparatorTemplate != null) {
				for (var i = 0; i < separatedElements.Count - 1; i++) {
					var separatorContent = separatedElements[i].FindVisualParent<HeaderedCommandSelectorItem>();
					var separatorControl = GetSeparatorControl(separatedElements[i], separatorContent);

					if (separatorControl != null) {
						// The origin of element i seen from element i + 1; if the next one starts
						// 80 pixels further right, X is -80, and with width 30 the separator
						// becomes 80 - 30 = 50 wide, clamped at 0 for overlaps.
						var offset = separatedElements[i].TransformToVisual(separatedElements[i + 1]).Transform(new Point());

						separatorControl.Width = Math.Max(0, Math.Abs(offset.X) - separatedElements[i].ActualWidth);
						separatorControl.Height = separatedElements[i].ActualHeight;

						// Inside the adorner's Canvas this starts the separator at the element's
						// right edge, so it fills exactly the gap.
						Canvas.SetLeft(separatorControl, separatedElements[i].ActualWidth);

						separatorControl.Visibility = Visibility.Visible;
					}
				}
			}

			return arrangeBounds;
		}

		/// <summary>
		/// Returns the cached separator for this element, or creates it together with its adorner
		/// on the first call.
		/// </summary>
		private Control GetSeparatorControl(FrameworkElement separatedItem, HeaderedCommandSelectorItem separatorContent) {
			var adornerLayer = AdornerLayer.GetAdornerLayer(separatedItem);

			// Without an adorner layer above the element nothing is created, and the caller skips
			// it until a later arrange finds one.
			if (adornerLayer == null) {
				return null;
			}

			if (!separatedItemSeparators.ContainsKey(separatedItem)) {
				separatedItemSeparators[separatedItem] = new Control {
					DataContext = separatorContent,
					Focusable = false,
					HorizontalAlignment = HorizontalAlignment.Left,
					VerticalAlignment = VerticalAlignment.Top,
					Template = SeparatorTemplate
				};

				// A Canvas host lets ArrangeOverride position the separator with Canvas.SetLeft.
				var canvas = new Canvas();
				canvas.Children.Add(separatedItemSeparators[separatedItem]);

				containerAdorners[separatorContent] = new ContentPresenterAdorner(separatedItem, canvas);
				adornerLayer.Add(containerAdorners[separatorContent]);
			}

			return separatedItemSeparators[separatedItem];
		}
	}
}
