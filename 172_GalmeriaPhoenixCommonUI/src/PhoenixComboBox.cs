using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A combobox (dropdown) to use within the application.
    /// </summary>
    [TemplatePart(Name = "PART_scrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_popup", Type = typeof(Popup))]
    public class PhoenixComboBox : ComboBox
    {
        /// <summary>
        /// Identifies the Header dependency property to specify the combobox header.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(PhoenixComboBox), new PropertyMetadata());

        /// <summary>
        /// Identifies the HeaderAlignment dependency property
        /// to specify the header alignment.
        /// </summary>
        public static readonly DependencyProperty HeaderAlignmentProperty =
            DependencyProperty.Register(nameof(HeaderAlignment), typeof(HorizontalAlignment), typeof(PhoenixComboBox), new PropertyMetadata(default(HorizontalAlignment)));

        /// <summary>
        /// Identifies the ToggleButtonTemplate dependency property
        /// to specify the template of the internal <see cref="ToggleButton"/> control.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonTemplateProperty =
            DependencyProperty.Register(nameof(ToggleButtonTemplate), typeof(ControlTemplate), typeof(PhoenixComboBox), new PropertyMetadata());

        /// <summary>
        /// Identifies the ItemsOverflowThreshold dependency property
        /// to specify the maximum number of visible items before the popup is scrollable.
        /// </summary>
        public static readonly DependencyProperty ItemsOverflowThresholdProperty =
            DependencyProperty.Register(
                nameof(ItemsOverflowThreshold),
                typeof(int),
                typeof(PhoenixComboBox),
                new PropertyMetadata(Int32.MaxValue, OnItemsOverflowThresholdPropertyChanged));

        private static readonly DependencyPropertyKey ItemsOverflownPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(ItemsOverflown),
                typeof(bool),
                typeof(PhoenixComboBox),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies the ItemsOverflown dependency property to specify whether the number of items overflows the configured maximum.
        /// </summary>
        public static readonly DependencyProperty ItemsOverflownProperty =
            ItemsOverflownPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the PopupAnimateFromBottom dependency property
        /// to specify whether the popup opens from its top or its bottom.
        /// </summary>
        public static readonly DependencyProperty PopupAnimateFromBottomProperty =
            DependencyProperty.Register(nameof(PopupAnimateFromBottom), typeof(bool), typeof(PhoenixComboBox),
                new PropertyMetadata(default(bool)));

        /// <summary>
        /// Identifies the StaysOpenOnKeyboardLostFocus dependency property
        /// to specify whether the popup stays open when the keyboard focus is lost.
        /// </summary>
        public static readonly DependencyProperty StaysOpenOnKeyboardLostFocusProperty =
            DependencyProperty.Register(nameof(StaysOpenOnKeyboardLostFocus), typeof(bool), typeof(PhoenixComboBox), new PropertyMetadata(false));

        private Popup popup = null!;

        /// <summary>
        /// Gets or sets the combobox header.
        /// </summary>
        /// <value>The combobox header.</value>
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Gets or sets the combobox header alignment.
        /// </summary>
        /// <value>The combobox header alignment.</value>
        public HorizontalAlignment HeaderAlignment
        {
            get => (HorizontalAlignment)GetValue(HeaderAlignmentProperty);
            set => SetValue(HeaderAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets the combobox header control template
        /// used for showing the internal toggle button.
        /// </summary>
        /// <value>The toggle <see cref="ControlTemplate"/>.</value>
        public ControlTemplate ToggleButtonTemplate
        {
            get => (ControlTemplate)GetValue(ToggleButtonTemplateProperty);
            set => SetValue(ToggleButtonTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum number of visible items before the popup opens and is scrollable.
        /// </summary>
        /// <value>The maximum number of visible items.</value>
        public int ItemsOverflowThreshold
        {
            get => (int)GetValue(ItemsOverflowThresholdProperty);
            set => SetValue(ItemsOverflowThresholdProperty, value);
        }

        /// <summary>
        /// Whether the dropdown items exceed the given threshold.
        /// </summary>
        public bool ItemsOverflown
        {
            get => (bool)GetValue(ItemsOverflownProperty);
            private set => SetValue(ItemsOverflownPropertyKey, value);
        }

        private static void OnItemsOverflowThresholdPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Guards against the callback being invoked on an object that is not a
            // PhoenixComboBox.
            if (d is not PhoenixComboBox self) return;
            self.UpdateItemsOverflown();
        }

        private void UpdateItemsOverflown()
        {
            int maxItems = (ItemsOverflowThreshold);
            int items = Items.Count;
            // With the default threshold of Int32.MaxValue this is never true, so scrolling on
            // open stays disabled until a threshold is set.
            ItemsOverflown = items > maxItems;
        }

        /// <summary>
        /// Gets or sets whether the popup opens from its bottom.
        /// </summary>
        /// <value><c>true</c> if the popup opens from its bottom; <c>false</c> otherwise.</value>
        public bool PopupAnimateFromBottom
        {
            get => (bool)GetValue(PopupAnimateFromBottomProperty);
            set => SetValue(PopupAnimateFromBottomProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the popup should stay open when keyboard is lost.
        /// </summary>
        public bool StaysOpenOnKeyboardLostFocus
        {
            get => (bool)GetValue(StaysOpenOnKeyboardLostFocusProperty);
            set => SetValue(StaysOpenOnKeyboardLostFocusProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoenixComboBox"/> class.
        /// </summary>
        public PhoenixComboBox()
        {
            // Weak subscriptions let the control be collected even if Loaded or Unloaded never
            // fire in a matching pair.
            WeakEventManager<ComboBox, RoutedEventArgs>.AddHandler(this, "Loaded", OnLoaded);
            WeakEventManager<ComboBox, RoutedEventArgs>.AddHandler(this, "Unloaded", OnUnloaded);
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In
        /// simplest terms, this means the method is called just before a UI element displays in an application. For more information,
        /// see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Stays null if the template has no PART_popup, so every later use of popup checks for
            // null first.
            popup = (Template.FindName("PART_popup", this) as Popup)!;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            UpdateItemsOverflown();
        }

        /// <summary>
        /// Scrolls to the currently selected item and considers the overflow threshold.
        /// </summary>
        protected void ScrollToSelectedItem()
        {
            // Only reorder combobox, when overflown (needed to calculate the virtual scroll offset).
            if (!ItemsOverflown) return;

            // Deferred through the dispatcher so the popup has generated its item containers and
            // laid out its scroll viewer before heights are read.
            Dispatcher.BeginInvoke(() =>
            {
                const int togglerShift = -1;
                // Worked example with 20 items and a threshold of 5: indexes 0 to 3 scroll to the
                // top, 16 to 18 scroll to item 15, 19 scrolls to item 19, and anything else, such
                // as 10, scrolls to item 10 - 5 / 2 = 8.
                bool isFirstItemSelected = SelectedIndex < ItemsOverflowThreshold - 1;
                bool isSelectionWithinThreshold = SelectedIndex > Items.Count - 1 - ItemsOverflowThreshold;
                bool isLastItemSelected = SelectedIndex == Items.Count - 1;

                int topItemIndex;
                if (isFirstItemSelected)
                {
                    topItemIndex = (0);
                }
                else if (isLastItemSelected)
                {
                    topItemIndex = (Items.Count - 1);
                }
                else if (isSelectionWithinThreshold)
                {
                    topItemIndex = (Items.Count - ItemsOverflowThreshold);
                }
                else
                {
                    // Integer division puts the selection roughly in the middle of the visible
                    // window, biased one item upward for even thresholds.
                    topItemIndex = (SelectedIndex - ItemsOverflowThreshold / 2);
                }

                // Every item is taken to be as tall as the first container; if that container is
                // not realized yet, the height is 0 and the offset becomes 0.
                double itemHeight = (ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.ActualHeight ?? 0;
                var scrollViewer = GetTemplateChild("PART_scrollViewer") as ScrollViewer;
                // The togglerShift subtracts one item height from the offset, so the window starts
                // one item above topItemIndex; a negative result clamps to the top.
                double offsetInPixels = itemHeight * topItemIndex + itemHeight * togglerShift;
                if (scrollViewer == null) return;
                scrollViewer.ScrollToVerticalOffset(offsetInPixels);
            });
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            ScrollToSelectedItem();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            // Skipping the base call while the dropdown is open keeps ComboBox from closing the
            // popup when keyboard focus moves outside it.
            if (StaysOpenOnKeyboardLostFocus && IsDropDownOpen && !IsKeyboardFocusWithin) return;

            // in .NET Framework <= 4.6.2, a ComboBox with an underlying VirtualizingStackPanel
            // as its ItemsPanel can throw a NRE when using the keyboard. Catch it, log it and move on. 
            var dotNetVersion = DotNetVersionProvider.Version;
            // Versions up to 4.6.2 include the empty Version returned when the registry value
            // cannot be read, so the crash is logged rather than rethrown in that case too.
            var shouldLogExceptions = dotNetVersion <= new Version(4, 6, 2);
            try
            {
                base.OnIsKeyboardFocusWithinChanged(e);
            }
            catch (NullReferenceException ex) when (ex.Source == "PresentationFramework" && ex.StackTrace?.Contains("System.Windows.Controls.ComboBox.CoerceIsSelectionBoxHighlighted") == true)
            {
                if (shouldLogExceptions)
                {
                    this.Logger().Warn($"ComboBox thrown exception. Exception was caught. Installed .NET version: {dotNetVersion}", ex);
                }
                else
                {
                    // On runtimes where the crash is not expected, the exception is rethrown so it
                    // stays visible.
                    throw;
                }
            }
        }

        /// <summary>
        /// Subscribes on Loaded instead of in OnApplyTemplate so that a control which is unloaded
        /// and loaded again re-attaches its handler.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SubscribeToPopupEvents();
        }

        private void SubscribeToPopupEvents()
        {
            if (popup == null) return;
            // Removing before adding keeps exactly one Opened handler, even when Loaded fires more
            // than once.
            popup.Opened -= Popup_Opened;
            popup.Opened += Popup_Opened;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromPopupEvents();
        }

        private void UnsubscribeFromPopupEvents()
        {
            if (popup != null) popup.Opened -= Popup_Opened;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            SetPopupAnimateFromBottom();
        }

        private void SetPopupAnimateFromBottom()
        {
            if (popup == null) return;
            // AnimateFromBottom is a non-public Popup member, read through reflection; if it
            // cannot be found, the previous property value is kept.
            PropertyInfo? prop = popup.GetType().GetProperty("AnimateFromBottom", BindingFlags.NonPublic | BindingFlags.Instance);
            if (prop == null) return;
            // Read after Opened, because Popup decides its placement direction only while it
            // opens.
            PopupAnimateFromBottom = (bool)prop.GetValue(popup)!;
        }
    }
}
