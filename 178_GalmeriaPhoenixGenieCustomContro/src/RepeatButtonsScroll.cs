using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Custom control that allows you to scroll through data using two repeat buttons.
    /// </summary>
    [TemplatePart(Name = DecreaseRepeatButtonName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = IncreaseRepeatButtonName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = ScrollViewerName, Type = typeof(ScrollViewer))]
    public class RepeatButtonsScroll : ContentControl
    {
        /// <summary>
        /// Contains Scroll Directions.
        /// </summary>
        private enum ScrollDirection
        {
            Decrease,
            Increase
        }

        /// <summary>
        /// Contains the name of the decrease button.
        /// </summary>
        private const string DecreaseRepeatButtonName = "PART_DecreaseRepeatButton";

        /// <summary>
        /// Contains the name of the increase button.
        /// </summary>
        private const string IncreaseRepeatButtonName = "PART_IncreaseRepeatButton";

        /// <summary>
        /// Contains the name of the scroll viewer object.
        /// </summary>
        private const string ScrollViewerName = "PART_ScrollViewer";

        /// <summary>
        /// Contains the name of the horizontal scroll bar inside the scroll viewer.
        /// </summary>
        private const string HorizontalScrollBarName = "PART_HorizontalScrollBar";

        /// <summary>
        /// Contains the decrease button.
        /// </summary>
        private RepeatButton decreaseRepeatButton;

        /// <summary>
        /// Contains the increase button.
        /// </summary>
        private RepeatButton increaseRepeatButton;

        /// <summary>
        /// Contains the scroll viewer.
        /// </summary>
        private ScrollViewer scrollViewer;

        /// <summary>
        /// Contains the horizontal scroll bar of the scroll viewer.
        /// </summary>
        private ScrollBar scrollBar;

        /// <summary>
        /// Contains the previous animation step.
        /// </summary>
        private double previousAnimationStep;

        /// <summary>
        /// Identifies the ScrollStep dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollStepProperty =
            DependencyProperty.Register("ScrollStep", typeof(double), typeof(RepeatButtonsScroll), new FrameworkPropertyMetadata(
                OnScrollStepPropertyChanged));

        /// <summary>
        /// Identifies the UseAnimation dependency property.
        /// </summary>
        public static readonly DependencyProperty UseAnimationProperty =
            DependencyProperty.Register("UseAnimation", typeof(bool), typeof(RepeatButtonsScroll), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Contains features for decreasing button click event.
        /// </summary>
        public static readonly RoutedEvent DecreaseButtonClickEvent = EventManager.RegisterRoutedEvent("DecreaseButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepeatButtonsScroll));

        /// <summary>
        /// Contains features for increasing button click event.
        /// </summary>
        public static readonly RoutedEvent IncreaseButtonClickEvent = EventManager.RegisterRoutedEvent("IncreaseButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RepeatButtonsScroll));

        /// <summary>
        /// Initializes static members of the RepeatButtonsScroll class.
        /// </summary>
        static RepeatButtonsScroll()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RepeatButtonsScroll), new FrameworkPropertyMetadata(typeof(RepeatButtonsScroll)));
        }

        /// <summary>
        /// Gets or sets the distance that the control should scroll when the user clicks one of the repeat buttons.
        /// </summary>
        public double ScrollStep
        {
            get { return (double)GetValue(ScrollStepProperty); }
            set { SetValue(ScrollStepProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the scroll viewer should use animation to scroll to the next or previous item.
        /// </summary>
        public bool UseAnimation
        {
            get { return (bool)GetValue(UseAnimationProperty); }
            set { SetValue(UseAnimationProperty, value); }
        }

        /// <summary>
        /// Occurs when the decrease button is clicked.
        /// </summary>
        public event RoutedEventHandler DecreaseButtonClick
        {
            add { AddHandler(DecreaseButtonClickEvent, value); }
            remove { RemoveHandler(DecreaseButtonClickEvent, value); }
        }

        /// <summary>
        /// Occurs when the increase button is clicked.
        /// </summary>
        public event RoutedEventHandler IncreaseButtonClick
        {
            add { AddHandler(IncreaseButtonClickEvent, value); }
            remove { RemoveHandler(IncreaseButtonClickEvent, value); }
        }

        /// <summary>
        /// Called when ScrollStep value changed.
        /// </summary>
        /// <param name="target">A RepeatButtonsScroll object.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnScrollStepPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            RepeatButtonsScroll repeatButtonsScroll = target as RepeatButtonsScroll;
            ScrollViewer scrollViewer = repeatButtonsScroll?.scrollViewer;
            double scrollStep = (double)e.NewValue;

            // Without a template or with animation off, a ScrollStep change only records nothing
            // and returns; ScrollStep then acts purely as the click distance used by
            // PhysicalScroll.
            if (scrollViewer == null || !repeatButtonsScroll.UseAnimation)
            {
                return;
            }

            // With animation on, ScrollStep is treated as a running total and only the delta since
            // the last value is applied. Example: offset 100, previous step 20, new step 35 gives
            // 100 + 35 - 20 = 115.
            double animationStep = scrollViewer.HorizontalOffset + scrollStep - repeatButtonsScroll.previousAnimationStep;
            
            scrollViewer.ScrollToHorizontalOffset(animationStep);
            // Remembers the cumulative value so the next change applies only its own increment.
            repeatButtonsScroll.previousAnimationStep = scrollStep;
        }

        /// <summary>
        /// Template-applying method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            decreaseRepeatButton = GetTemplateChild(DecreaseRepeatButtonName) as RepeatButton;
            increaseRepeatButton = GetTemplateChild(IncreaseRepeatButtonName) as RepeatButton;
            scrollViewer = GetTemplateChild(ScrollViewerName) as ScrollViewer;

            // If any required part is missing, no handlers are attached and the buttons are never
            // updated; the control then behaves as plain content.
            if (decreaseRepeatButton == null || increaseRepeatButton == null || scrollViewer == null)
            {
                return;
            }

            // Forces the scroll viewer's own template to be built now so its horizontal scroll bar
            // can be found by name.
            scrollViewer.ApplyTemplate();
            scrollBar = scrollViewer.Template.FindName(HorizontalScrollBarName, scrollViewer) as ScrollBar;

            // The button states are read from this scroll bar's Value, Minimum and Maximum, so
            // without it nothing is wired up.
            if (scrollBar == null)
            {
                return;
            }
            
            // OnApplyTemplate adds these handlers each time it runs and never removes them.
            decreaseRepeatButton.Click += this.OnDecreaseRepeatButtonClick;
            increaseRepeatButton.Click += this.OnIncreaseRepeatButtonClick;
            scrollViewer.SizeChanged += this.OnScrollViewerSizeChanged;
            scrollViewer.ScrollChanged += this.OnScrollViewerScrollChanged;

            this.UpdateRepeatButtonsState();
        }

        /// <summary>
        /// Called when the increase repeat button is clicked.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnIncreaseRepeatButtonClick(object sender, RoutedEventArgs e)
        {
            this.Scroll(ScrollDirection.Increase);
            // Resets the running animation total so a new animated run starts from zero instead of
            // subtracting the previous run's amount.
            previousAnimationStep = 0;
            var args = new RoutedEventArgs(IncreaseButtonClickEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Called when the decrease repeat button is clicked.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDecreaseRepeatButtonClick(object sender, RoutedEventArgs e)
        {
            this.Scroll(ScrollDirection.Decrease);
            // Same reset as for the increase button, for the same reason.
            previousAnimationStep = 0;
            var args = new RoutedEventArgs(DecreaseButtonClickEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Invokes logical or physical scroll.
        /// </summary>
        /// <param name="scrollDirection">Scroll direction.</param>
        private void Scroll(ScrollDirection scrollDirection)
        {
            // When CanContentScroll is true the viewer scrolls by its own line unit and ScrollStep
            // is ignored.
            if (this.scrollViewer.CanContentScroll)
            {
                this.LogicalScroll(scrollDirection);
            }
            else
            {
                this.PhysicalScroll(scrollDirection);
            }

            // Called directly as well as from ScrollChanged so the buttons update even when the
            // offset does not change.
            this.UpdateRepeatButtonsState();
        }

        /// <summary>
        /// This method makes the logical scrolling (used if the scroll viewer can scroll its content).
        /// </summary>
        /// <param name="scrollDirection">Scroll direction.</param>
        private void LogicalScroll(ScrollDirection scrollDirection)
        {
            if (scrollDirection == ScrollDirection.Decrease)
            {
                this.scrollViewer.LineLeft();
            }
            else
            {
                this.scrollViewer.LineRight();
            }
        }

        /// <summary>
        /// This method makes the physical scrolling (used if the scroll viewer can't scroll its content).
        /// </summary>
        /// <param name="scrollDirection">Scroll direction.</param>
        private void PhysicalScroll(ScrollDirection scrollDirection)
        {
            double movement = scrollDirection == ScrollDirection.Decrease ? -this.ScrollStep : this.ScrollStep;

            // When animation is on, the click moves nothing here; movement comes only from changes
            // to ScrollStep.
            if (!this.UseAnimation)
            {
                // Offsets outside the scrollable range are clamped by the scroll viewer, so
                // stepping past either end stops at that end.
                this.scrollViewer.ScrollToHorizontalOffset(this.scrollViewer.HorizontalOffset + movement);
            }
        }

        /// <summary>
        /// Called when scroll viewer's scrolling offset has changed (such as scrolling).
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.UpdateRepeatButtonsState();
        }

        /// <summary>
        /// Called when scroll viewer's size has changed.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateRepeatButtonsState();
        }

        /// <summary>
        /// Updates both repeat buttons.
        /// </summary>
        private void UpdateRepeatButtonsState()
        {
            // Widths are measured on Content, so non-FrameworkElement or null content leaves the
            // button state unchanged.
            FrameworkElement element = this.Content as FrameworkElement;

            if (element == null)
            {
                return;
            }

            double contentWidth = element.ActualWidth;
            double visibleWidth = this.scrollViewer.ActualWidth;

            // Visible buttons take space from the viewer, so their widths and margins are added
            // back to get the full width available once the buttons are collapsed. This keeps the
            // buttons from flickering when showing them shrinks the viewer.
            if (this.decreaseRepeatButton.Visibility != Visibility.Collapsed)
            {
                visibleWidth += decreaseRepeatButton.ActualWidth + decreaseRepeatButton.Margin.Left + decreaseRepeatButton.Margin.Right;
            }

            if (this.increaseRepeatButton.Visibility != Visibility.Collapsed)
            {
                visibleWidth += increaseRepeatButton.ActualWidth + increaseRepeatButton.Margin.Left + increaseRepeatButton.Margin.Right;
            }

            // Buttons show only when the content is wider than the full available width; each
            // button is disabled at its end of the range.
            if (visibleWidth < contentWidth)
            {
                this.decreaseRepeatButton.Visibility = Visibility.Visible;
                this.decreaseRepeatButton.IsEnabled = this.scrollBar.Value != this.scrollBar.Minimum;
                this.increaseRepeatButton.Visibility = Visibility.Visible;
                this.increaseRepeatButton.IsEnabled = this.scrollBar.Value != this.scrollBar.Maximum;
            }
            else
            {
                // Once collapsed, IsEnabled is left as it was.
                this.decreaseRepeatButton.Visibility = Visibility.Collapsed;
                this.increaseRepeatButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
