/*
 * Lays out a pane and a content area in a two-column grid: the first column sizes to the pane and
 * the second takes the rest. Every property change runs UpdateLayoutParts. It hands Pane and
 * Content to their presenters, sets the pane's width and visibility from IsPaneOpen and
 * DisplayMode, and either keeps the content in the second column or stretches it under the pane.
 * Layout passes measure and arrange just the grid, which is the single visual child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    /// <summary>How the pane of a <see cref="SplitView"/> is shown.</summary>
    public enum SplitViewDisplayMode
    {
        Inline,
        Overlay,
        CompactInline,
        CompactOverlay,
    }

    /// <summary>
    /// A pane beside the content that opens and closes: inline it pushes the content aside, as overlay it covers it.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class SplitView : Control
    {
        public static readonly DependencyProperty PaneProperty =
            DependencyProperty.Register(nameof(Pane), typeof(UIElement), typeof(SplitView), new FrameworkPropertyMetadata(null, OnLayoutChanged));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(UIElement), typeof(SplitView), new FrameworkPropertyMetadata(null, OnLayoutChanged));

        /// <summary>
        /// Two-way by default, so a binding learns when the view changes the pane's open state.
        /// </summary>
        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(SplitView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLayoutChanged));

        /// <summary>
        /// Starts as CompactInline, so by default a closed pane still shows its compact strip.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register(nameof(DisplayMode), typeof(SplitViewDisplayMode), typeof(SplitView), new FrameworkPropertyMetadata(SplitViewDisplayMode.CompactInline, OnLayoutChanged));

        /// <summary>
        /// The width of an open pane, 320 by default. The compact width is 48 by default.
        /// </summary>
        public static readonly DependencyProperty OpenPaneLengthProperty =
            DependencyProperty.Register(nameof(OpenPaneLength), typeof(double), typeof(SplitView), new FrameworkPropertyMetadata(320.0, OnLayoutChanged));

        public static readonly DependencyProperty CompactPaneLengthProperty =
            DependencyProperty.Register(nameof(CompactPaneLength), typeof(double), typeof(SplitView), new FrameworkPropertyMetadata(48.0, OnLayoutChanged));

        private readonly Grid root = new Grid();
        private readonly ContentPresenter panePresenter = new ContentPresenter();
        private readonly ContentPresenter contentPresenter = new ContentPresenter();

        public SplitView()
        {
            // The auto column takes the pane's width, so setting panePresenter.Width resizes this
            // column.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(contentPresenter, 1);
            // The content is added before the pane, so where both share a cell the pane is drawn
            // on top, which is how an overlay covers the content.
            root.Children.Add(contentPresenter);
            root.Children.Add(panePresenter);
            AddVisualChild(root);
            AddLogicalChild(root);
        }

        public UIElement Pane
        {
            get { return (UIElement)GetValue(PaneProperty); }
            set { SetValue(PaneProperty, value); }
        }

        public UIElement Content
        {
            get { return (UIElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public bool IsPaneOpen
        {
            get { return (bool)GetValue(IsPaneOpenProperty); }
            set { SetValue(IsPaneOpenProperty, value); }
        }

        public SplitViewDisplayMode DisplayMode
        {
            get { return (SplitViewDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        public double OpenPaneLength
        {
            get { return (double)GetValue(OpenPaneLengthProperty); }
            set { SetValue(OpenPaneLengthProperty, value); }
        }

        public double CompactPaneLength
        {
            get { return (double)GetValue(CompactPaneLengthProperty); }
            set { SetValue(CompactPaneLengthProperty, value); }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => root;

        protected override Size MeasureOverride(Size constraint)
        {
            root.Measure(constraint);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>
        /// All six properties share this callback. Until one of them changes, the presenters keep
        /// their initial settings from the constructor.
        /// </summary>
        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SplitView)d).UpdateLayoutParts();
        }

        private void UpdateLayoutParts()
        {
            panePresenter.Content = Pane;
            contentPresenter.Content = Content;
            // Compact modes keep a strip of the pane visible when it is closed, and overlay modes
            // let the content run under the pane.
            var compact = DisplayMode == SplitViewDisplayMode.CompactInline || DisplayMode == SplitViewDisplayMode.CompactOverlay;
            var overlay = DisplayMode == SplitViewDisplayMode.Overlay || DisplayMode == SplitViewDisplayMode.CompactOverlay;
            // For example, with CompactOverlay closed the pane is 48 wide, with it open it is 320
            // wide, and with Inline closed it is 0.
            panePresenter.Width = IsPaneOpen ? OpenPaneLength : (compact ? CompactPaneLength : 0);
            // A closed pane is collapsed only in Inline and Overlay, the two modes without a
            // compact strip.
            panePresenter.Visibility = IsPaneOpen || compact ? Visibility.Visible : Visibility.Collapsed;
            Grid.SetColumnSpan(contentPresenter, 1);
            // In overlay modes the content spans both columns from column 0, so an open pane lies
            // over it instead of pushing it aside.
            Grid.SetColumn(contentPresenter, overlay ? 0 : 1);
            Grid.SetColumnSpan(contentPresenter, overlay ? 2 : 1);
            // In CompactOverlay the content starts after the compact strip, for example 48 from
            // the left, so the closed strip does not hide it. An open pane still covers the
            // content beyond the strip.
            contentPresenter.Margin = overlay && compact ? new Thickness(CompactPaneLength, 0, 0, 0) : new Thickness(0);
        }
    }

    /// <summary>
    /// The search text box of the side pane.
    /// </summary>
    public class SearchBox : TextBox
    {
    }
}
