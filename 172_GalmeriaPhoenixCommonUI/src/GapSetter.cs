/*
 * Spaces the children of WPF panels apart by rewriting each child's Margin from the HorizontalGap
 * and VerticalGap attached properties set on the panel. Setting either gap makes
 * GapChangedCallback hook the panel's items-changed notification and its Loaded and Unloaded
 * events, and each of these triggers re-runs ApplyGap. ApplyGap keeps the children that take up
 * space, zeroes the margins of the others, and hands the kept children to a strategy picked by
 * panel type. It then raises the bubbling GapApplied event if any kept child's margin changed.
 * Grid and UniformGrid strategies work per row and column, StackPanel and WrapPanel along their
 * orientation, DockPanel in dock order, and any other panel splits each gap in half between
 * neighbours.
 */
namespace Galmeria.Phoenix.CommonUI;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ApplicationService.LoggingService;

/// <summary>
/// Holds no per-panel state of its own; everything is static except PanelLoaded and PanelUnloaded,
/// which run on the single lazily created Instance.
/// </summary>
public class GapSetter : DependencyObject
{
    /// <summary>
    /// Sizes at or below this count as zero in ElementTakesSpace, so an element only 0.0005 pixels
    /// wide is treated as taking no space.
    /// </summary>
    private const double              Epsilon = 0.001;
    private const string              LoggerName = "Galmeria.Phoenix.CommonUI.GapSetter";
    /// <summary>
    /// Default metadata value shared by both gap properties, so every panel that never sets a gap
    /// reads this same Gap instance.
    /// </summary>
    private static readonly Gap DefaultValue = new(GapUnitType.Pixel);

    // This RoutedEvent is raised on the affected panel whenever applying the gap changes the margin of any of its child elements.
    // This is typically related to a change of the GapSetter.HorizontalGap or GapSetter.VerticalGap of the panel, but
    // also due to IsVisible changes, changes in the Panel's children, etc.
    // The purpose of this RoutedEvent is to allow, for example, a Window to resize itself so it can accommodate the new gap.
    // Please note that at the time you attach a handler for this event, it may already be too late to receive the first
    // event arguments, so in this case use one of the other methods to set up the Window size initially.
    // Handlers can be attached and detached with the public static methods AddGapAppliedHandler and RemoveGapAppliedHandler.
    public static readonly RoutedEvent GapAppliedEvent =
        EventManager.RegisterRoutedEvent("GapApplied", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GapSetter));

    /// <summary>
    /// A change runs GapChangedCallback, which wires the panel's notifications and re-applies the
    /// gap. CoerceGapValueCallback turns any non-Gap value into a Gap first. AffectsArrange and
    /// AffectsRender make WPF re-arrange and re-render the panel that holds the value.
    /// </summary>
    public static readonly DependencyProperty HorizontalGapProperty =
        DependencyProperty.RegisterAttached("HorizontalGap", typeof(Gap), typeof(GapSetter), new FrameworkPropertyMetadata(DefaultValue,
                                                                                                                            FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                                                                            FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                                            GapChangedCallback,
                                                                                                                            CoerceGapValueCallback));
    /// <summary>
    /// Uses the same callbacks and options as HorizontalGapProperty, so changing either gap re-runs
    /// the whole strategy. Every strategy reads both gaps for each pair of neighbours.
    /// </summary>
    public static readonly DependencyProperty VerticalGapProperty =
        DependencyProperty.RegisterAttached("VerticalGap", typeof(Gap), typeof(GapSetter), new FrameworkPropertyMetadata(DefaultValue,
                                                                                                                          FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                                                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                                          GapChangedCallback,
                                                                                                                          CoerceGapValueCallback));
    /// <summary>
    /// Registered without a change callback, so setting it on a control does not by itself re-apply
    /// any gap.
    /// </summary>
    public static readonly DependencyProperty ControlTypeProperty =
        DependencyProperty.RegisterAttached("ControlType", typeof(string), typeof(GapSetter), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Backing field for Instance. Handing the same object to WeakEventManager in every
    /// RemoveHandler and AddHandler call lets the remove step find the delegate that an earlier
    /// callback added.
    /// </summary>
    private static GapSetter   privateInstance;
    private static GapSetter   Instance => privateInstance ??= new GapSetter();

    /// <summary>
    /// obj must be a UIElement, or the cast throws InvalidCastException. Because GapAppliedEvent
    /// bubbles, the handler can go on the panel itself or on any ancestor such as its Window.
    /// </summary>
    public static void AddGapAppliedHandler(DependencyObject obj, RoutedEventHandler handler)
    {
        ((UIElement) obj).AddHandler(GapAppliedEvent, handler);
    }

    /// <summary>
    /// Needs the same UIElement argument and the same handler delegate that was passed to
    /// AddGapAppliedHandler.
    /// </summary>
    public static void RemoveGapAppliedHandler(DependencyObject obj, RoutedEventHandler handler)
    {
        ((UIElement) obj).RemoveHandler(GapAppliedEvent, handler);
    }

    /// <summary>
    /// GapConverter lets XAML attribute strings become Gap values. The browsable attribute limits
    /// designer listing to Panel types, although the property can be set on any DependencyObject.
    /// </summary>
    [TypeConverter(typeof(GapConverter))]
    [AttachedPropertyBrowsableForType(typeof(Panel))]
    [Description("Specifies the desired spacing, or 'gap', between adjacent elements arranged horizontally in various panels.")]
    [Category("Layout")]
    public static Gap GetHorizontalGap(DependencyObject obj)
    {
        return (Gap) obj.GetValue(HorizontalGapProperty);
    }

    public static void SetHorizontalGap(DependencyObject obj, Gap value)
    {
        obj.SetValue(HorizontalGapProperty, value);
    }

    /// <summary>
    /// Same converter and designer rules as the horizontal gap. Strategies use this value for
    /// spacing between elements stacked top to bottom.
    /// </summary>
    [TypeConverter(typeof(GapConverter))]
    [AttachedPropertyBrowsableForType(typeof(Panel))]
    [Description("Specifies the desired spacing, or 'gap', between adjacent elements arranged vertically in various panels.")]
    [Category("Layout")]
    public static Gap GetVerticalGap(DependencyObject obj)
    {
        return (Gap) obj.GetValue(VerticalGapProperty);
    }

    public static void SetVerticalGap(DependencyObject obj, Gap value)
    {
        obj.SetValue(VerticalGapProperty, value);
    }

    /// <summary>
    /// Offered by designers only on Control types. Its value is stored and read here but is not
    /// consulted by any strategy in this class.
    /// </summary>
    [AttachedPropertyBrowsableForType(typeof(Control))]
    [Description("Provides information to the gap setter so that it can automatically determine the resource to use between this control and an adjacent control.")]
    public static string GetControlType(DependencyObject obj)
    {
        return (string) obj.GetValue(ControlTypeProperty);
    }

    public static void SetControlType(DependencyObject obj, string value)
    {
        obj.SetValue(ControlTypeProperty, value);
    }

    /// <summary>
    /// Runs for both gap properties and ignores owners that are not Panels. Every subscription is
    /// removed before it is added, so setting both gaps or changing one repeatedly leaves a single
    /// handler per event rather than a growing stack of duplicates.
    /// </summary>
    public static void GapChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not Panel panel)
        {
            return;
        }

        // ItemsChangedExtensionItemsChanged only acts when the event's sender is a Panel, which is
        // how it finds the panel to re-apply.
        PanelItemsChangedExtension itemAddedExtension = PanelItemsChangedExtension.GetItemsChanged(panel);
        itemAddedExtension.ItemsChanged -= ItemsChangedExtensionItemsChanged;
        itemAddedExtension.ItemsChanged += ItemsChangedExtensionItemsChanged;

        // Loaded and Unloaded go through WeakEventManager with handlers on the shared Instance.
        // The remove-then-add pair mirrors the ItemsChanged wiring above.
        WeakEventManager<Panel, RoutedEventArgs>.RemoveHandler(panel, nameof(Panel.Loaded), Instance.PanelLoaded);
        WeakEventManager<Panel, RoutedEventArgs>.AddHandler(panel, nameof(Panel.Loaded), Instance.PanelLoaded);

        WeakEventManager<Panel, RoutedEventArgs>.RemoveHandler(panel, nameof(Panel.Unloaded), Instance.PanelUnloaded);
        WeakEventManager<Panel, RoutedEventArgs>.AddHandler(panel, nameof(Panel.Unloaded), Instance.PanelUnloaded);

        // A panel that is already loaded, for example when a gap changes at runtime, is updated at
        // once. Otherwise the first pass waits for PanelLoaded.
        if (panel.IsLoaded)
        {
            ApplyGap(panel);
        }
    }

    /// <summary>
    /// Kept static so the method-group delegates built in GapChangedCallback, PanelLoaded and
    /// PanelUnloaded compare equal, which lets -= remove the earlier subscription.
    /// </summary>
    private static void ItemsChangedExtensionItemsChanged(object sender, EventArgs e)
    {
        if (sender is not Panel panel)
        {
            return;
        }

        ApplyGap(panel);
    }

    /// <summary>
    /// Re-subscribes ItemsChanged because PanelUnloaded drops it. A panel that is unloaded and
    /// loaded again therefore regains child tracking and gets a fresh gap pass.
    /// </summary>
    private void PanelLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not Panel panel)
        {
            return;
        }

        PanelItemsChangedExtension itemAddedExtension = PanelItemsChangedExtension.GetItemsChanged(panel);
        itemAddedExtension.ItemsChanged -= ItemsChangedExtensionItemsChanged;
        itemAddedExtension.ItemsChanged += ItemsChangedExtensionItemsChanged;

        ApplyGap(panel);
    }

    /// <summary>
    /// Drops only the ItemsChanged subscription. The weak Loaded and Unloaded handlers stay
    /// attached, so a later Loaded can restore tracking.
    /// </summary>
    private void PanelUnloaded(object sender, RoutedEventArgs e)
    {
        if (sender is not Panel panel)
        {
            return;
        }

        PanelItemsChangedExtension itemAddedExtension = PanelItemsChangedExtension.GetItemsChanged(panel);
        itemAddedExtension.ItemsChanged -= ItemsChangedExtensionItemsChanged;
    }

    /// <summary>
    /// A Gap passes through unchanged. Any other value, such as one from code or a binding, is
    /// handed to a new GapConverter, and its ConvertFrom result becomes the stored value.
    /// </summary>
    private static object CoerceGapValueCallback(DependencyObject d, object basevalue)
    {
        if (basevalue is Gap)
        {
            return basevalue;
        }

        GapConverter gapConverter = new();

        return gapConverter.ConvertFrom(basevalue);
    }

    /// <summary>
    /// GetPanelGapStrategy scans these keys with IsInstanceOfType and takes the first match. Panel
    /// matches every panel, so it must stay after the specific types. A subclass of Grid, for
    /// example, would then get the Grid strategy rather than the default.
    /// </summary>
    private static readonly IDictionary<Type, PanelGapStrategy> gapStrategies = new Dictionary<Type, PanelGapStrategy>
    {
        { typeof(DockPanel), new DockPanelGapStrategy() },
        { typeof(Grid), new GridGapStrategy() },
        { typeof(UniformGrid), new UniformGridGapStrategy() },
        { typeof(WrapPanel), new WrapPanelGapStrategy() },
        { typeof(StackPanel), new StackPanelGapStrategy() },
        { typeof(Panel), new DefaultGapStrategy() }
    };

    /// <summary>
    /// The steps run in a fixed order: snapshot the kept children's margins, zero the skipped
    /// children's margins, run the strategy, then compare. Only a change on a kept child raises
    /// GapApplied; zeroing a collapsed child's margin never does.
    /// </summary>
    private static void ApplyGap(Panel panel)
    {
        // Keeps panel order, which StackPanel, WrapPanel and the default strategy use directly as
        // the adjacency order.
        IList<FrameworkElement> children = FindChildrenThatTakeSpace(panel);

        // Thickness is a struct, so this list holds copies that the strategy's writes cannot
        // alter.
        List<Thickness> previousMargins = new (children.Select(vc => vc.Margin));

        // Reset margins for elements that don't take space because of, e.g. Visibility, to zero; This is to make
        // sure that we don't throw-off an existing layout...
        //
        panel.Children.OfType<FrameworkElement>().Except(children).ForEach(element => element.Margin = new Thickness(0));

        // Strategies assign each child's Margin directly. This is why the snapshot had to be taken
        // before this call.
        GetPanelGapStrategy(panel).ApplyGap(children, panel);

        List<Thickness> currentMargins = new (children.Select(vc => vc.Margin));

        // The comparison is exact and element by element. A second pass that produces the same
        // values, for example after a handler resizes the Window, therefore raises no further
        // event.
        if (!previousMargins.SequenceEqual(currentMargins))
        {
            panel.RaiseEvent(new RoutedEventArgs(GapAppliedEvent));

            // Logged at Debug level only, together with the panel and its DataContext, to help
            // tell which panel applied the gap.
            LoggingExtensions.Logger<GapSetter>().LogMessage(LoggerName, Level.Debug, $"Gap applied, raising event; Panel: {panel}; Panel's data context: {panel.DataContext}");
        }
    }

    /// <summary>
    /// The Panel key matches any panel passed in, so First always finds a key here and never throws
    /// for lack of a match.
    /// </summary>
    private static PanelGapStrategy GetPanelGapStrategy(Panel panel)
    {
        return gapStrategies[gapStrategies.Keys.First(panelType => panelType.IsInstanceOfType(panel))];
    }

    /// <summary>
    /// OfType skips children that are UIElements but not FrameworkElements. Those children get
    /// neither a gap nor the zeroed margin.
    /// </summary>
    private static IList<FrameworkElement> FindChildrenThatTakeSpace(Panel panel)
    {
        return panel.Children.OfType<FrameworkElement>().Where(ElementTakesSpace).ToList();
    }

    /// <summary>
    /// A Collapsed element never counts. A Hidden element still counts if it has size, since Hidden
    /// keeps its layout slot. Both width and height must exceed Epsilon.
    /// </summary>
    private static bool ElementTakesSpace(FrameworkElement uiElement)
    {
        if (uiElement == null || uiElement.Visibility == Visibility.Collapsed)
        {
            return false;
        }

        // Elements that were already measured with a real size are accepted here, without the
        // trial measure below.
        bool takesSpace = (uiElement.DesiredSize.Height > Epsilon) && (uiElement.DesiredSize.Width > Epsilon);

        if (takesSpace)
        {
            return true;
        }

        // Just do a quick check to see if the element could be measured at all.
        //
        uiElement.Measure(new Size(10, 10));

        takesSpace = (uiElement.DesiredSize.Height > Epsilon) && (uiElement.DesiredSize.Width > Epsilon);

        return takesSpace;
    }

    /// <summary>
    /// An absolute gap returns its Value whatever the two children are. An auto gap is resolved for
    /// this specific pair. A null gap or any other kind returns null, which every strategy reads as
    /// "keep this margin as it is".
    /// </summary>
    private static double? GetHorizontaGapForChildren(Panel panel, FrameworkElement childA, FrameworkElement childB)
    {
        var gap = GetHorizontalGap(panel);

        if (gap != null)
        {
            if (gap.IsAbsolute)
            {
                return gap.Value;
            }

            if (gap.IsAuto)
            {
                return GetAutoGap(childA, childB, Orientation.Horizontal);
            }
        }

        return default;
    }

    /// <summary>
    /// Same rules as the horizontal version but reads VerticalGap, and auto gaps are resolved with
    /// vertical orientation.
    /// </summary>
    private static double? GetVerticalGapForChildren(Panel panel, FrameworkElement childA, FrameworkElement childB)
    {
        var gap = GetVerticalGap(panel);

        if (gap != null)
        {
            if (gap.IsAbsolute)
            {
                return gap.Value;
            }

            if (gap.IsAuto)
            {
                return GetAutoGap(childA, childB, Orientation.Vertical);
            }
        }

        return default;
    }

    /// <summary>
    /// Passes the pair, the orientation and the literal name "Gap" to GapSupport. Its nullable
    /// result goes straight back to the strategy.
    /// </summary>
    private static double? GetAutoGap(FrameworkElement childA, FrameworkElement childB, Orientation orientation)
    {
        return GapSupport.ResolveAutoGap(childA, childB, orientation, nameof(Gap));
    }

    /// <summary>
    /// Each strategy receives the kept children in panel order and writes their Margin. The sides a
    /// strategy does not manage are copied from the existing Thickness so they survive the rewrite.
    /// </summary>
    private abstract class PanelGapStrategy
    {
        public abstract void ApplyGap(IList<FrameworkElement> children, Panel panel);
    }

    /// <summary>
    /// Makes a row pass that only writes Left and Right, then a column pass that only writes Top
    /// and Bottom, so neither pass overwrites the other.
    /// </summary>
    private class GridGapStrategy : PanelGapStrategy
    {
        public override void ApplyGap(IList<FrameworkElement> children, Panel panel)
        {
            foreach (IList<FrameworkElement> row in GetRows(children, panel))
            {
                // For an empty row lastIndex is -1, so the pair loop below does not run.
                int lastIndex = row.Count - 1;

                // Zeroes the outer edges so no gap appears against the panel border. In a
                // one-child row both lines hit the same child, and the second line reads back the
                // Left it has just set to 0.
                if (row.Count > 0)
                {
                    row[0].Margin = new Thickness(0,
                                                  row[0].Margin.Top,
                                                  row[0].Margin.Right,
                                                  row[0].Margin.Bottom);

                    row[lastIndex].Margin = new Thickness(row[lastIndex].Margin.Left,
                                                          row[lastIndex].Margin.Top,
                                                          0,
                                                          row[lastIndex].Margin.Bottom);
                }

                for (int i = 0; i < lastIndex; i++)
                {
                    FrameworkElement firstChild = row[i];
                    FrameworkElement secondChild = row[i + 1];

                    double? gap = GetHorizontaGapForChildren(panel, firstChild, secondChild);

                    // Splits each gap unevenly so every child loses the same width. With 3
                    // children and a 12-pixel gap: child 0 gets Right 8, child 1 gets Left 4 and
                    // Right 4, child 2 gets Left 8. Each child totals 8, and each space between
                    // children is 12.
                    double fraction = (i + 1d) / row.Count;
                    double oneMinusFraction = 1 - fraction;
                    
                    firstChild.Margin = new Thickness(firstChild.Margin.Left,
                                                      firstChild.Margin.Top,
                                                      gap == null ? firstChild.Margin.Right : (oneMinusFraction * gap.Value),
                                                      firstChild.Margin.Bottom);
                    secondChild.Margin = new Thickness(gap == null ? secondChild.Margin.Left : (fraction * gap.Value),
                                                       secondChild.Margin.Top,
                                                       secondChild.Margin.Right,
                                                       secondChild.Margin.Bottom);
                }
            }

            foreach (IList<FrameworkElement> column in GetColumns(children, panel))
            {
                // Same scheme as the row pass but vertical. Zeroing Top on the first child and
                // Bottom on the last leaves their Left and Right from the row pass intact.
                int lastIndex = column.Count - 1;

                if (column.Count > 0)
                {
                    column[0].Margin = new Thickness(column[0].Margin.Left,
                                                     0,
                                                     column[0].Margin.Right,
                                                     column[0].Margin.Bottom);

                    column[lastIndex].Margin = new Thickness(column[lastIndex].Margin.Left,
                                                             column[lastIndex].Margin.Top,
                                                             column[lastIndex].Margin.Right,
                                                             0);
                }

                for (int i = 0; i < lastIndex; i++)
                {
                    FrameworkElement firstChild = column[i];
                    FrameworkElement secondChild = column[i + 1];

                    double? gap = GetVerticalGapForChildren(panel, firstChild, secondChild);

                    // With 2 children and a 10-pixel vertical gap, fraction is 0.5, so the first
                    // child gets Bottom 5 and the second gets Top 5.
                    double fraction = (i + 1d) / column.Count;
                    double oneMinusFraction = 1 - fraction;

                    firstChild.Margin = new Thickness(firstChild.Margin.Left,
                                                      firstChild.Margin.Top,
                                                      firstChild.Margin.Right,
                                                      gap == null ? firstChild.Margin.Bottom : (oneMinusFraction * gap.Value));
                    secondChild.Margin = new Thickness(secondChild.Margin.Left,
                                                       gap == null ? secondChild.Margin.Top : (fraction * gap.Value),
                                                       secondChild.Margin.Right,
                                                       secondChild.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// Groups by Grid.Row, orders the groups by row index, and orders each group by
        /// Grid.Column. Empty row indices are skipped, so children in rows 0 and 2 count as
        /// adjacent rows. Children that share a cell stay in panel order because OrderBy is stable.
        /// </summary>
        protected virtual IList<IList<FrameworkElement>> GetRows(IList<FrameworkElement> children, Panel panel)
        {
            IDictionary<int, IList<FrameworkElement>> rows = new Dictionary<int, IList<FrameworkElement>>();

            foreach (FrameworkElement child in children)
            {
                int row = Grid.GetRow(child);

                if (!rows.ContainsKey(row))
                {
                    rows[row] = new List<FrameworkElement>();
                }

                rows[row].Add(child);
            }

            IList<IList<FrameworkElement>> rowsSorted = new List<IList<FrameworkElement>>();

            foreach (IList<FrameworkElement> rowGroup in rows.OrderBy(item => item.Key).Select(item => item.Value))
            {
                rowsSorted.Add(rowGroup.OrderBy(Grid.GetColumn).ToList());
            }

            return rowsSorted;
        }

        /// <summary>
        /// Mirror of GetRows: groups by Grid.Column and orders each group by Grid.Row. The base
        /// ApplyGap calls both methods virtually so UniformGrid can substitute index-based
        /// grouping.
        /// </summary>
        protected virtual IList<IList<FrameworkElement>> GetColumns(IList<FrameworkElement> children, Panel panel)
        {
            IDictionary<int, IList<FrameworkElement>> columns = new Dictionary<int, IList<FrameworkElement>>();

            foreach (FrameworkElement child in children)
            {
                int column = Grid.GetColumn(child);

                if (!columns.ContainsKey(column))
                {
                    columns[column] = new List<FrameworkElement>();
                }

                columns[column].Add(child);
            }

            IList<IList<FrameworkElement>> columnsSorted = new List<IList<FrameworkElement>>();

            foreach (IList<FrameworkElement> columnGroup in columns.OrderBy(item => item.Key).Select(item => item.Value))
            {
                columnsSorted.Add(columnGroup.OrderBy(Grid.GetRow).ToList());
            }

            return columnsSorted;
        }
    }

    /// <summary>
    /// UniformGrid children carry no row or column values, so their position is derived from their
    /// index in the kept list, and the base class then applies the same fractional split.
    /// </summary>
    private class UniformGridGapStrategy : GridGapStrategy
    {
        protected override IList<IList<FrameworkElement>> GetRows(IList<FrameworkElement> children, Panel panel)
        {
            var gridPanel = (UniformGrid) panel;

            // Uses Columns when it is set, otherwise the ceiling of count divided by Rows. With 7
            // children, Rows 3 and Columns 0, there are 3 columns, giving rows {0,1,2}, {3,4,5}
            // and {6}.
            int numberOfColumns = gridPanel.Columns > 0 ? gridPanel.Columns : (int) (Math.Ceiling(children.Count / (double) gridPanel.Rows));

            IDictionary<int, IList<FrameworkElement>> rows = new Dictionary<int, IList<FrameworkElement>>();

            if (numberOfColumns >= 0)
            {
                for (var i = 0; i < children.Count; i++)
                {
                    int row = i / numberOfColumns;

                    if (!rows.ContainsKey(row))
                    {
                        rows[row] = new List<FrameworkElement>();
                    }

                    rows[row].Add(children[i]);
                }
            }

            return rows.OrderBy(item => item.Key).Select(item => item.Value).ToList();
        }

        protected override IList<IList<FrameworkElement>> GetColumns(IList<FrameworkElement> children, Panel panel)
        {
            var gridPanel = (UniformGrid) panel;

            // Uses Rows when it is set, otherwise the ceiling of count divided by Columns. It
            // guards the loop and supplies the column count when Columns is 0. With 7 children,
            // Rows 3 and Columns 0, column index i % 3 gives columns {0,3,6}, {1,4} and {2,5},
            // each already in top-to-bottom order.
            int numberOfRows = gridPanel.Rows > 0 ? gridPanel.Rows : (int) Math.Ceiling(children.Count / (double) gridPanel.Columns);

            IDictionary<int, IList<FrameworkElement>> columns = new Dictionary<int, IList<FrameworkElement>>();

            if (numberOfRows > 0)
            {
                for (var i = 0; i < children.Count; i++)
                {
                    int column = i % (gridPanel.Columns > 0 ? gridPanel.Columns : (int) Math.Ceiling(children.Count / (double) numberOfRows));

                    if (!columns.ContainsKey(column))
                    {
                        columns[column] = new List<FrameworkElement>();
                    }

                    columns[column].Add(children[i]);
                }
            }

            return columns.OrderBy(item => item.Key).Select(item => item.Value).ToList();
        }
    }

    /// <summary>
    /// Pairs children in dock order and gives each side of a pair half of the horizontal and half
    /// of the vertical gap. Sides that touch the panel edge are left alone.
    /// </summary>
    private class DockPanelGapStrategy : PanelGapStrategy
    {
        /// <summary>
        /// Holds, per side, the children whose margin on that side must keep its value because that
        /// side lies against the panel border.
        /// </summary>
        private class ExcludedIndexes
        {
            public ExcludedIndexes()
            {
                Left = new List<FrameworkElement>();
                Top = new List<FrameworkElement>();
                Right = new List<FrameworkElement>();
                Bottom = new List<FrameworkElement>();
            }

            public IList<FrameworkElement> Left    { get; private set; }
            public IList<FrameworkElement> Top     { get; private set; }
            public IList<FrameworkElement> Right   { get; private set; }
            public IList<FrameworkElement> Bottom  { get; private set; }
        }

        public override void ApplyGap(IList<FrameworkElement> children, Panel panel)
        {
            ExcludedIndexes excludedIndexes = FindExcludedChildren(children);
            children = SortChildren(children);

            int lastIndex = children.Count - 1;

            for (int currentIndex = 0; currentIndex < lastIndex; currentIndex++)
            {
                FrameworkElement firstChild = children[currentIndex];
                FrameworkElement secondChild = children[currentIndex + 1];

                double? horizontalGap = GetHorizontaGapForChildren(panel, firstChild, secondChild);
                double? verticalGap = GetVerticalGapForChildren(panel, firstChild, secondChild);

                firstChild.Margin = new Thickness(firstChild.Margin.Left,
                                                  firstChild.Margin.Top,
                                                  !excludedIndexes.Right.Contains(firstChild) && horizontalGap != null
                                                      ? 0.5 * horizontalGap.Value
                                                      : firstChild.Margin.Right,
                                                  !excludedIndexes.Bottom.Contains(firstChild) && verticalGap != null
                                                      ? 0.5 * verticalGap.Value
                                                      : firstChild.Margin.Bottom);
                secondChild.Margin = new Thickness(!excludedIndexes.Left.Contains(secondChild) && horizontalGap != null
                                                       ? 0.5 * horizontalGap.Value
                                                       : secondChild.Margin.Left,
                                                   !excludedIndexes.Top.Contains(secondChild) && verticalGap != null
                                                       ? 0.5 * verticalGap.Value
                                                       : secondChild.Margin.Top,
                                                   horizontalGap == null ? secondChild.Margin.Right : 0,
                                                   secondChild.Margin.Bottom);
            }
        }

        /// <summary>
        /// Left and Top children keep panel order; Right and Bottom children follow in reverse. For
        /// A Left, B Right, C Top and D Bottom the result is A, C, D, B, so the pairs are A–C, C–D
        /// and D–B.
        /// </summary>
        private static IList<FrameworkElement> SortChildren(IEnumerable<FrameworkElement> children)
        {
            List<FrameworkElement> leftTopChildren = new List<FrameworkElement>();
            List<FrameworkElement> rightBottomChildren = new List<FrameworkElement>();

            foreach (FrameworkElement child in children)
            {
                Dock dock = DockPanel.GetDock(child);

                if (dock == Dock.Left || dock == Dock.Top)
                {
                    leftTopChildren.Add(child);
                }
                else
                {
                    rightBottomChildren.Add(child);
                }
            }

            List<FrameworkElement> result = new List<FrameworkElement>(leftTopChildren);

            rightBottomChildren.Reverse();

            result.AddRange(rightBottomChildren);

            return result;
        }

        /// <summary>
        /// The first child docked to a side touches that border. A child also touches the two
        /// perpendicular borders as long as no earlier child has docked there. For example, the
        /// first Left child, with nothing docked Top or Bottom yet, is excluded on Left, Top and
        /// Bottom.
        /// </summary>
        private static ExcludedIndexes FindExcludedChildren(IEnumerable<FrameworkElement> children)
        {
            ExcludedIndexes excludedIndexes = new ExcludedIndexes();
            bool isLeftDocked = false;
            bool isTopDocked = false;
            bool isRightDocked = false;
            bool isBottomDocked = false;

            foreach (FrameworkElement child in children)
            {
                switch (DockPanel.GetDock(child))
                {
                    case Dock.Left:
                        if (!isLeftDocked)
                        {
                            excludedIndexes.Left.Add(child);
                            isLeftDocked = true;
                        }

                        if (!isTopDocked)
                        {
                            excludedIndexes.Top.Add(child);
                        }

                        if (!isBottomDocked)
                        {
                            excludedIndexes.Bottom.Add(child);
                        }
                        break;

                    case Dock.Top:
                        if (!isTopDocked)
                        {
                            excludedIndexes.Top.Add(child);
                            isTopDocked = true;
                        }

                        if (!isLeftDocked)
                        {
                            excludedIndexes.Left.Add(child);
                        }
                        
                        if (!isRightDocked)
                        {
                            excludedIndexes.Right.Add(child);
                        }
                        break;

                    case Dock.Right:
                        if (!isRightDocked)
                        {
                            excludedIndexes.Right.Add(child);
                            isRightDocked = true;
                        }

                        if (!isTopDocked)
                        {
                            excludedIndexes.Top.Add(child);
                        }

                        if (!isBottomDocked)
                        {
                            excludedIndexes.Bottom.Add(child);
                        }
                        break;

                    case Dock.Bottom:
                        if (!isBottomDocked)
                        {
                            excludedIndexes.Bottom.Add(child);
                            isBottomDocked = true;
                        }

                        if (!isLeftDocked)
                        {
                            excludedIndexes.Left.Add(child);
                        }

                        if (!isRightDocked)
                        {
                            excludedIndexes.Right.Add(child);
                        }
                        break;

                    // Any other Dock value treats the child as touching all four borders not yet
                    // taken and marks every one of them as taken.
                    default:
                        if (!isLeftDocked)
                        {
                            excludedIndexes.Left.Add(child);
                            isLeftDocked = true;
                        }

                        if (!isTopDocked)
                        {
                            excludedIndexes.Top.Add(child);
                            isTopDocked = true;
                        }

                        if (!isRightDocked)
                        {
                            excludedIndexes.Right.Add(child);
                            isRightDocked = true;
                        }

                        if (!isBottomDocked)
                        {
                            excludedIndexes.Bottom.Add(child);
                            isBottomDocked = true;
                        }
                        break;
                }
            }

            return excludedIndexes;
        }
    }

    /// <summary>
    /// Puts the whole gap on the trailing side of each child except the last, in panel order. Only
    /// the gap matching the orientation is written, and where lines wrap is not taken into account.
    /// </summary>
    private class WrapPanelGapStrategy : PanelGapStrategy
    {
        public override void ApplyGap(IList<FrameworkElement> children, Panel panel)
        {
            int lastIndex = children.Count - 1;
            bool isHorizontalPanel = ((WrapPanel) panel).Orientation == Orientation.Horizontal;

            // Zeroes the leading edge of the first child and the trailing edge of the last. With
            // one child, both lines apply to that same child.
            if (children.Count > 0)
            {
                children[0].Margin = new Thickness(isHorizontalPanel ? 0 : children[0].Margin.Left,
                                                   !isHorizontalPanel ? 0 : children[0].Margin.Top,
                                                   children[0].Margin.Right,
                                                   children[0].Margin.Bottom);
                children[lastIndex].Margin = new Thickness(children[lastIndex].Margin.Left,
                                                           children[lastIndex].Margin.Top,
                                                           isHorizontalPanel ? 0 : children[lastIndex].Margin.Right,
                                                           !isHorizontalPanel ? 0 : children[lastIndex].Margin.Bottom);
            }

            for (var i = 0; i < lastIndex; i++)
            {
                FrameworkElement firstChild = children[i];
                FrameworkElement secondChild = children[i + 1];

                double? horizontalGap = GetHorizontaGapForChildren(panel, firstChild, secondChild);
                double? verticalGap = GetVerticalGapForChildren(panel, firstChild, secondChild);

                firstChild.Margin = new Thickness(firstChild.Margin.Left,
                                                  firstChild.Margin.Top,
                                                  isHorizontalPanel && horizontalGap != null
                                                      ? horizontalGap.Value
                                                      : firstChild.Margin.Right,
                                                  !isHorizontalPanel && verticalGap != null
                                                      ? verticalGap.Value
                                                      : firstChild.Margin.Bottom);
            }
        }
    }

    /// <summary>
    /// Zeroes the outer edges like the WrapPanel strategy but splits each gap in half across the
    /// pair. With a 10-pixel horizontal gap and three children: A gets Left 0 Right 5, B gets Left
    /// 5 Right 5, C gets Left 5 Right 0, giving 10 pixels between each pair.
    /// </summary>
    private class StackPanelGapStrategy : PanelGapStrategy
    {
        public override void ApplyGap(IList<FrameworkElement> children, Panel panel)
        {
            int lastIndex = children.Count - 1;
            bool isHorizontalPanel = ((StackPanel) panel).Orientation == Orientation.Horizontal;

            if (children.Count > 0)
            {
                children[0].Margin = new Thickness(isHorizontalPanel ? 0 : children[0].Margin.Left,
                                                   !isHorizontalPanel ? 0 : children[0].Margin.Top,
                                                   children[0].Margin.Right,
                                                   children[0].Margin.Bottom);
                children[lastIndex].Margin = new Thickness(children[lastIndex].Margin.Left,
                                                           children[lastIndex].Margin.Top,
                                                           isHorizontalPanel ? 0 : children[lastIndex].Margin.Right,
                                                           !isHorizontalPanel ? 0 : children[lastIndex].Margin.Bottom);
            }

            for (var i = 0; i < lastIndex; i++)
            {
                FrameworkElement firstChild = children[i];
                FrameworkElement secondChild = children[i + 1];

                double? horizontalGap = GetHorizontaGapForChildren(panel, firstChild, secondChild);
                double? verticalGap = GetVerticalGapForChildren(panel, firstChild, secondChild);

                firstChild.Margin = new Thickness(firstChild.Margin.Left,
                                                  firstChild.Margin.Top,
                                                  isHorizontalPanel && horizontalGap != null
                                                      ? horizontalGap.Value * 0.5
                                                      : firstChild.Margin.Right,
                                                  !isHorizontalPanel && verticalGap != null
                                                      ? verticalGap.Value * 0.5
                                                      : firstChild.Margin.Bottom);
                secondChild.Margin = new Thickness(isHorizontalPanel && horizontalGap != null
                                                       ? horizontalGap.Value * 0.5
                                                       : secondChild.Margin.Left,
                                                   !isHorizontalPanel && verticalGap != null
                                                       ? verticalGap.Value * 0.5
                                                       : secondChild.Margin.Top,
                                                   secondChild.Margin.Right,
                                                   secondChild.Margin.Bottom);
            }
        }
    }

    /// <summary>
    /// Fallback for panels with no specific strategy: every consecutive pair in panel order gets
    /// half of each gap on both axes. The outer margins of the first and last child are left as
    /// they were. With an 8-pixel horizontal gap, each neighbour gets 4.
    /// </summary>
    private class DefaultGapStrategy : PanelGapStrategy
    {
        public override void ApplyGap(IList<FrameworkElement> children, Panel panel)
        {
            int lastIndex = children.Count - 1;

            for (var i = 0; i < lastIndex; i++)
            {
                FrameworkElement firstChild = children[i];
                FrameworkElement secondChild = children[i + 1];

                double? horizontalGap = GetHorizontaGapForChildren(panel, firstChild, secondChild);
                double? verticalGap = GetVerticalGapForChildren(panel, firstChild, secondChild);

                firstChild.Margin = new Thickness(firstChild.Margin.Left,
                                                  firstChild.Margin.Top,
                                                  horizontalGap != null ? horizontalGap.Value * 0.5 : firstChild.Margin.Right,
                                                  verticalGap != null ? verticalGap.Value * 0.5 : firstChild.Margin.Bottom);
                secondChild.Margin = new Thickness(horizontalGap != null ? horizontalGap.Value * 0.5 : secondChild.Margin.Left,
                                                   verticalGap != null ? verticalGap.Value * 0.5 : secondChild.Margin.Top,
                                                   secondChild.Margin.Right,
                                                   secondChild.Margin.Bottom);
            }
        }
    }
}
