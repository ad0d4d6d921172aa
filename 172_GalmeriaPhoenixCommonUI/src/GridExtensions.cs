using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xaml;


namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    ///     Attached property extentions for the XAML Grid.
    /// </summary>
    public class GridExtensions : DependencyObject
    {
        /// <summary>
        ///     An attached dependency property for setting the rows and column sizes of a Grid from XAML.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.RegisterAttached(
            "Columns",
            typeof(string),
            typeof(GridExtensions),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, ColumnsPropertyChanged));

        /// <summary>
        ///     An attached dependency property for setting the rows and column sizes of a Grid from XAML.
        /// </summary>
        public static readonly DependencyProperty RowsProperty = DependencyProperty.RegisterAttached(
            "Rows",
            typeof(string),
            typeof(GridExtensions),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, RowsPropertyChanged));

        /// <summary>
        ///     An attached dependency property for setting the maximum amount of columns in a Grid from XAML.
        /// </summary>
        public static readonly DependencyProperty SharedSizeColumnsProperty = DependencyProperty.RegisterAttached(
            "SharedSizeColumns",
            typeof(string),
            typeof(GridExtensions),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, SharedSizePropertyChanged));

        /// <summary>
        ///     An attached dependency property for setting the maximum amount of rows in a Grid from XAML.
        /// </summary>
        public static readonly DependencyProperty SharedSizeRowsProperty = DependencyProperty.RegisterAttached(
            "SharedSizeRows",
            typeof(string),
            typeof(GridExtensions),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, SharedSizePropertyChanged));

        /// <summary>
        ///     An attached dependency property for deciding the arrangement of the automatically generated rows and columns of a
        ///     Grid from XAML.
        /// </summary>
        public static readonly DependencyProperty GridArrangementProperty = DependencyProperty.RegisterAttached(
            "GridArrangement",
            typeof(GridArrangement),
            typeof(GridExtensions),
            new FrameworkPropertyMetadata(GridArrangement.RowMajor, FrameworkPropertyMetadataOptions.AffectsMeasure, GridArrangementPropertyChanged));
            
        #region ColumnsRows
        /// <summary>
        /// Gets the columns for a grid
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static string GetColumns(DependencyObject attachedGrid)
        {
            return (string)attachedGrid.GetValue(ColumnsProperty);
        }

        /// <summary>
        /// Sets the columns for a grid
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="value"></param>
        public static void SetColumns(DependencyObject attachedGrid, string value)
        {
            attachedGrid.SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// Get Columns Property Changed Callback.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ColumnsPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Grid attachedGrid))
            {
                throw new ArgumentException("Only elements of type 'Grid' can utilize the 'Columns' attached property.");
            }

            try
            {
                // Existing definitions are cleared first so a new value replaces the old list
                // rather than appending to it. If parsing fails partway through, the definitions
                // built so far remain.
                attachedGrid.ColumnDefinitions.Clear();

                CreateColumns(attachedGrid, (string)e.NewValue);
                // unfortunately, grids dont contain dynamic column definitions when resizing with a handle.
                // causing a crash when trying to resize through a popup
                // to fix this we invalidate the grids arrange in case we are a child of a popup
                // to prevent grids / list views inside windows to be updated unnecessary when an arrange is made of its parent (screen, console)
                // we need to check it is a popup.

                attachedGrid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // This runs at Render priority, so the visual parent is looked up only after
                    // the grid has had a chance to join the tree.
                    var window = VisualTreeUtilities.FindVisualParent<Window>(attachedGrid);
                    try
                    {
                        if (window != null && !window.Equals(System.Windows.Application.Current.MainWindow))
                        {
                            attachedGrid.InvalidateArrange();
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // item not in the tree, cannot be visual parent
                    }
                }), DispatcherPriority.Render);
            }
            catch (FormatException ex)
            {
                // The parse error is rethrown with a description of the accepted syntax, and the
                // original error is kept as the inner exception.
                throw new FormatException(ArgumentExceptionDescription("Columns", "column", "width"), ex);
            }
        }

        /// <summary>
        /// Creates column definitions
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="gridColumns"></param>
        private static void CreateColumns(Grid attachedGrid, string gridColumns)
        {
            // A null, empty or whitespace value leaves the grid with no column definitions after
            // the Clear in the caller.
            if (string.IsNullOrWhiteSpace(gridColumns))
            {
                return;
            }

            var columnStrings = gridColumns.Split(',');

            foreach (var columnString in columnStrings)
            {
                string optionalSharedSizeGroup;
                var gridLength = ParseValue(columnString, attachedGrid, Grid.ColumnProperty, out optionalSharedSizeGroup);

                var columnDefinition = new ColumnDefinition { SharedSizeGroup = optionalSharedSizeGroup };
                columnDefinition.SetValue(ColumnDefinition.WidthProperty, gridLength);

                attachedGrid.ColumnDefinitions.Add(columnDefinition);
            }
        }
        /// <summary>
        /// Gets rows
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static string GetRows(DependencyObject attachedGrid)
        {
            return (string)attachedGrid.GetValue(RowsProperty);
        }

        /// <summary>
        /// Sets rows and creates row definitions
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="value"></param>
        public static void SetRows(DependencyObject attachedGrid, string value)
        {
            attachedGrid.SetValue(RowsProperty, value);
        }

        /// <summary>
        /// Row Property Changed Callback.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void RowsPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Grid attachedGrid))
            {
                throw new ArgumentException("Only elements of type 'Grid' can utilize the 'Rows' attached property");
            }

            try
            {
                // Unlike Columns, Rows gets no deferred arrange here.
                attachedGrid.RowDefinitions.Clear();

                CreateRows(attachedGrid, (string)e.NewValue);
            }
            catch (FormatException ex)
            {
                throw new FormatException(ArgumentExceptionDescription("Rows", "row", "height"), ex);
            }
        }

        /// <summary>
        /// Creates Row definitions.
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="gridRows"></param>
        private static void CreateRows(Grid attachedGrid, string gridRows)
        {
            // A null, empty or whitespace value leaves the grid with no row definitions after the
            // Clear in the caller.
            if (string.IsNullOrWhiteSpace(gridRows))
            {
                return;
            }

            var rowStrings = GetRowStrings(gridRows);

            foreach (var rowString in rowStrings)
            {
                string optionalSharedSizeGroup;
                var gridLength = ParseValue(rowString, attachedGrid, Grid.RowProperty, out optionalSharedSizeGroup);

                var rowDefinition = new RowDefinition { SharedSizeGroup = optionalSharedSizeGroup };
                rowDefinition.SetValue(RowDefinition.HeightProperty, gridLength);

                attachedGrid.RowDefinitions.Add(rowDefinition);
            }
        }
        #endregion

        /// <summary>
        /// Parse a grid length and return either a GridLength or a MarkupExtension giving us the GridLength at a later stage.
        /// </summary>
        /// <param name="gridLengthSpecifier"></param>
        /// <param name="grid"></param>
        /// <param name="gridProperty"></param>
        /// <param name="optionalSharedSizeGroup"></param>
        /// <returns></returns>
        private static object ParseValue(
            string gridLengthSpecifier,
            Grid grid,
            object gridProperty,
            out string optionalSharedSizeGroup)
        {
            optionalSharedSizeGroup = null;
            gridLengthSpecifier = gridLengthSpecifier.Trim();

            var fields = new[] { string.Empty };

            // Markup is cut out before any ':' split because a prefixed extension name such as
            // '{local:StaticResourceExt Key}' holds a ':' of its own. LastIndexOf finds the
            // closing brace, and only ':group' may follow it.
            if (gridLengthSpecifier[0] == '{')
            {
                // this is a markup extension. Find the terminating '}'
                var terminatingBrace = gridLengthSpecifier.LastIndexOf('}');

                if (terminatingBrace < 0)
                {
                    throw new GridExtensionMarkupException("Missing terminating '}' in grid length specifier markup: '" + gridLengthSpecifier + "'");
                }

                fields[0] = gridLengthSpecifier.Substring(0, terminatingBrace + 1);

                if (gridLengthSpecifier.Length > terminatingBrace + 1)
                {
                    if (gridLengthSpecifier[terminatingBrace + 1] != ':')
                    {
                        throw new FormatException("Invalid grid token after markup in grid length specifier: '" + gridLengthSpecifier + "'");
                    }

                    fields = new[] { fields[0], gridLengthSpecifier.Substring(terminatingBrace + 2) };
                }
            }
            else
            {
                fields = gridLengthSpecifier.Split(':');
            }

            var lengthSpecifier = fields[0];

            object gridLengthObject = DependencyProperty.UnsetValue;

            // 'Auto' and '*' are matched case-insensitively.
            switch (lengthSpecifier.ToUpperInvariant())
            {
                case "AUTO":
                    gridLengthObject = new GridLength(1, GridUnitType.Auto);
                    break;

                case "*":
                    gridLengthObject = new GridLength(1, GridUnitType.Star);
                    break;

                default:
                    if (lengthSpecifier.StartsWith("{", StringComparison.Ordinal) && lengthSpecifier.EndsWith("}", StringComparison.Ordinal))
                    {
                        gridLengthObject = RetrieveValueFromMarkup(lengthSpecifier, grid, gridProperty);
                    }

                    break;
            }

            // Reached when the text is neither 'Auto', '*' nor markup, so it must be 'x*' or a
            // plain number.
            if (gridLengthObject == DependencyProperty.UnsetValue)
            {
                double width;

                if (lengthSpecifier.EndsWith("*", StringComparison.Ordinal))
                {
                    // 'x*' gives a weighted star length. For example, '2.5*' is parsed with the
                    // invariant culture as a star weight of 2.5.
                    width = Convert.ToDouble(lengthSpecifier.Substring(0, lengthSpecifier.Length - 1), CultureInfo.InvariantCulture);
                    gridLengthObject = new GridLength(width, GridUnitType.Star);
                }
                else if (double.TryParse(lengthSpecifier, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out width))
                {
                    gridLengthObject = new GridLength(width, GridUnitType.Pixel);
                }
                else
                {
                    throw new FormatException("Invalid grid length specifier: " + lengthSpecifier);
                }
            }

            // Determine which shared size group has been specified.
            if (fields.Length > 1)
            {
                if (gridLengthObject is GridLength gridLength)
                {
                    // Only a literal GridLength can be checked here. A DynamicResource returns a
                    // deferred value, so a star length from a resource is not caught at this
                    // point.
                    if (gridLength.GridUnitType == GridUnitType.Star)
                    {
                        throw new FormatException("Star-sizing does not work with shared size groups. Change it to Auto.");
                    }
                }

                optionalSharedSizeGroup = fields[1];

                // A trailing ':' with nothing after it is rejected rather than being treated as
                // having no group.
                if (string.IsNullOrEmpty(optionalSharedSizeGroup))
                {
                    throw new FormatException("Shared size group identifier must not be empty.");
                }
            }

            return gridLengthObject;
        }

        private static object RetrieveValueFromMarkup(string markup, Grid attachedGrid, object gridProperty)
        {
            // The markup must have exactly two space-separated parts after the braces are trimmed,
            // for example '{StaticResource Key}'. A key containing spaces is rejected.
            var parts = markup.Trim('{', '}').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
            {
                throw new GridExtensionMarkupException("Poorly formed markup '" + markup + "'.");
            }

            var resourceName = parts[1];
            var markupTypeLevelNamespace = parts[0].Split(':');
            if (markupTypeLevelNamespace.Length == 0 || markupTypeLevelNamespace.Length > 2)
            {
                throw new GridExtensionMarkupException("Poorly formed markup '" + markup + "'.");
            }

            string markupTypeName;
            // An optional namespace prefix before ':' is dropped, so only the bare extension name
            // is matched below.
            if (markupTypeLevelNamespace.Length == 1)
            {
                markupTypeName = markupTypeLevelNamespace[0];
            }
            else
            {
                markupTypeName = markupTypeLevelNamespace[1];
            }

            var serviceProvider = new GridExtensionsServiceProvider(attachedGrid, gridProperty);

            MarkupExtension markupExtension;
            switch (markupTypeName)
            {
                case "StaticResourceExt":
                    // StaticResourceExt is served by a StaticResourceExtension, and its result
                    // goes through the same resolution and conversion as StaticResource below.
                    markupExtension = new StaticResourceExtension(resourceName);
                    break;

                case "StaticResource":
                    markupExtension = new StaticResourceExtension(resourceName);
                    break;

                case "DynamicResource":
                    markupExtension = new DynamicResourceExtension(resourceName);
                    // The extension's value is returned as is, with no GridLength conversion, so
                    // the resource system resolves the length later and follows resource changes.
                    return markupExtension.ProvideValue(serviceProvider);

                default:
                    throw new GridExtensionMarkupException("Unrecognized markup extension '" + markupTypeName + "'. The only supported Markup Extension types are StaticResourceExt and DynamicResource.");
            }

            object resource;
            try
            {
                resource = markupExtension.ProvideValue(serviceProvider);
            }
            catch (Exception ex)
            {
                throw new KeyNotFoundException("The resource '" + resourceName + "' could not be resolved.", ex);
            }

            try
            {
                // GridLengthConverter can only convert strings which use "." as the decimal separator
                var gridLengthConverter = new GridLengthConverter();
                // The resource is turned into text and parsed with the invariant culture. For
                // example, a double resource 2.5 becomes "2.5" and then a 2.5-pixel length, and a
                // string "Auto" becomes an auto length.
                return (GridLength)gridLengthConverter.ConvertFromInvariantString(resource.ToString());
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to convert '" + resource + "' to a Grid Length (from the resource '" + resourceName + "').", ex);
            }
        }

        private static string ArgumentExceptionDescription(string paramName, string rowOrColumn, string heightOrWidth)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "'{0}' must be a comma-separated list of the following options:\n" +
                "'Auto', '*', 'x*' (where x is the {1} {2} multiplier), or 'x' (where x is the fixed {2} of the {1}).\n" +
                "'Auto' or a fixed {2} may be followed by ':identifier' (where identifier specifies the SharedSizeGroup for that {1})\n" +
                "You can use markup to obtain the {2} of the {1} from a resource.\n",
                paramName,
                rowOrColumn,
                heightOrWidth);
        }
        /// <summary>
        /// Return an array of strings that correspond to the GridRows definiton for every individual row in the grid.
        /// In particular, this array contains rowStrings.Length where every element is involved in the pair formatting:
        /// {0}:{0}
        /// </summary>
        /// <param name="rowStrings"></param>
        /// <returns></returns>
        private static string[] GetRowStrings(string rowStrings)
        {
            var regex = new Regex("(auto):\\d+|(\\*):\\d+|(\\d+):\\d+", RegexOptions.IgnoreCase);

            var firstIndexOfSplitter = rowStrings.IndexOf(':');

            // The regex may match anywhere in the value. When it does, the whole value is read as
            // one 'spec:count' pair: 'Auto:3' becomes three 'Auto' rows and '40:2' two 40-pixel
            // rows. This repeat form must then be the entire value, because anything after the
            // count, as in 'Auto:3,*', makes int.Parse throw a FormatException.
            return regex.Match(rowStrings).Success ?
                // Get an array representing the rows, for example, the presence of :x will result in Enumerable.Repeat.
                Enumerable.Repeat(rowStrings.Substring(0, firstIndexOfSplitter), int.Parse(rowStrings.Substring(firstIndexOfSplitter + 1))).ToArray() :
                // Get rowStrings.Length(actual number of rows) elements of the form {0}:{0}
                rowStrings.Split(',');
        }

        #region SharedSizeColumnsRows
        /// <summary>
        /// Gets Shared Size Columns
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static string GetSharedSizeColumns(DependencyObject attachedGrid)
        {
            return (string)attachedGrid.GetValue(SharedSizeColumnsProperty);
        }

        /// <summary>
        /// Sets Shared Size Columns
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="value"></param>
        public static void SetSharedSizeColumns(DependencyObject attachedGrid, string value)
        {
            attachedGrid.SetValue(SharedSizeColumnsProperty, value);
        }

        /// <summary>
        /// Gets Shared Size Rows
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static string GetSharedSizeRows(DependencyObject attachedGrid)
        {
            return (string)attachedGrid.GetValue(SharedSizeRowsProperty);
        }
        /// <summary>
        /// Sets Shared Size Rows
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="value"></param>
        public static void SetSharedSizeRows(DependencyObject attachedGrid, string value)
        {
            attachedGrid.SetValue(SharedSizeRowsProperty, value);
        }

        /// <summary>
        /// SharedSize column/row property callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SharedSizePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Grid attachedGrid))
            {
                throw new ArgumentException("Only elements of type 'Grid' can utilize the 'SharedSizeColumns' or 'SharedSizeRows' attached properties.");
            }

            // Before the grid is loaded, the Loaded handler registered below does this work
            // instead.
            if (attachedGrid.IsLoaded)
            {
                ApplySharedSizeProperties(attachedGrid);
            }

            var panelItemsChanged = PanelItemsChangedExtension.GetItemsChanged(attachedGrid);
            // Removing the handler before adding it keeps repeated property changes from
            // registering it twice.
            panelItemsChanged.ItemsCollectionChanged -= ItemsChangedExtensionItemsChanged;
            panelItemsChanged.ItemsCollectionChanged += ItemsChangedExtensionItemsChanged;

            // The weak event manager keeps these static handlers from holding the grid alive.
            // Remove-then-add keeps a single registration.
            WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(attachedGrid, "Loaded", AttachedGridLoaded);
            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(attachedGrid, "Loaded", AttachedGridLoaded);

            WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(attachedGrid, "Unloaded", AttachedGridUnloaded);
            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(attachedGrid, "Unloaded", AttachedGridUnloaded);
        }
        #endregion

        #region GridArrangement
        /// <summary>
        /// Gets Grid Arrangement
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <returns></returns>
        [AttachedPropertyBrowsableForType(typeof(Grid))]
        public static GridArrangement GetGridArrangement(DependencyObject attachedGrid)
        {
            return (GridArrangement)attachedGrid.GetValue(GridArrangementProperty);
        }

        /// <summary>
        /// Sets Grid Arrangement
        /// </summary>
        /// <param name="attachedGrid"></param>
        /// <param name="value"></param>
        public static void SetGridArrangement(DependencyObject attachedGrid, string value)
        {
            attachedGrid.SetValue(GridArrangementProperty, (GridArrangement)Enum.Parse(typeof(GridArrangement), value, true));
        }

        /// <summary>
        /// GridArrangement property change callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void GridArrangementPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is Grid attachedGrid))
            {
                throw new ArgumentException("Only elements of type 'Grid' can utilize the 'GridArrangement' attached property.");
            }

            if (attachedGrid.IsLoaded)
            {
                ApplySharedSizeProperties(attachedGrid);
            }

            WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(attachedGrid, "Loaded", AttachedGridLoaded);
            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(attachedGrid, "Loaded", AttachedGridLoaded);

            WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(attachedGrid, "Unloaded", AttachedGridUnloaded);
            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(attachedGrid, "Unloaded", AttachedGridUnloaded);
        }

        /// <summary>
        /// AttachedGridLoaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void AttachedGridLoaded(object sender, RoutedEventArgs e)
        {
            var attachedGrid = (Grid)sender;
            ApplySharedSizeProperties(attachedGrid);

            // note: since we are override the ItemsChangedExtension.ItemsCollectionChanged event, dont forget
            // to pass this event implicitly
            var panelItemsChanged = PanelItemsChangedExtension.GetItemsChanged(attachedGrid);
            // This also covers grids where only GridArrangement was set, since that callback does
            // not subscribe to item changes.
            panelItemsChanged.ItemsCollectionChanged -= ItemsChangedExtensionItemsChanged;
            panelItemsChanged.ItemsCollectionChanged += ItemsChangedExtensionItemsChanged;
        }

        /// <summary>
        /// AttachedGridUnloaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void AttachedGridUnloaded(object sender, RoutedEventArgs e)
        {
            // note: since we are override the ItemsChangedExtension.ItemsCollectionChanged event, dont forget
            // to pass this event implicitly
            var panelItemsChanged = PanelItemsChangedExtension.GetItemsChanged((Grid)sender);
            // The items-changed subscription exists only while the grid is loaded, and
            // AttachedGridLoaded subscribes it again.
            panelItemsChanged.ItemsCollectionChanged -= ItemsChangedExtensionItemsChanged;
        }

        /// <summary>
        /// ItemsChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ItemsChangedExtensionItemsChanged(object sender, EventArgs e)
        {
            // note: dont call ApplySharedSizeProperties directly since this event
            // requires an argument of type EventArgs and not Routed EventArgs, otherwise
            // this will result to an error, hence the encapulation of ApplySharedSizeProperties.
            ApplySharedSizeProperties((Grid)sender);
        }

        private static void ApplySharedSizeProperties(Grid grid)
        {
            if (!(grid.GetValue(SharedSizeColumnsProperty) is string gridSharedColumns))
            {
                gridSharedColumns = null;
            }

            if (!(grid.GetValue(SharedSizeRowsProperty) is string gridSharedRows))
            {
                gridSharedRows = null;
            }

            // If neither shared size property holds a string, any earlier auto-placement is
            // removed instead of being recalculated.
            if (gridSharedColumns == null && gridSharedRows == null)
            {
                UndoSharedSizeProperties(grid);
                return;
            }

            ParseSharedSizeProperty(gridSharedColumns, out var columnsFormattingString, out var columnsMaxCount);
            ParseSharedSizeProperty(gridSharedRows, out var rowsFormattingString, out var rowsMaxCount);

            var childrenCount = grid.Children.Count;

            int? maxColumnsCount = null;
            int? maxRowsCount = null;

            // When both properties are set, exactly one of them must give a maximum count, and
            // that count is raised to at least 1. These two ArgumentExceptions are thrown before
            // the try block, so they are not wrapped in a FormatException.
            if (gridSharedColumns != null && gridSharedRows != null)
            {
                if (rowsMaxCount.HasValue && columnsMaxCount.HasValue)
                {
                    throw new ArgumentException(
                        "Cannot use maximum number of columns and maximum number of rows at the same time. Specify only one of them.");
                }

                if (!(columnsMaxCount.HasValue || rowsMaxCount.HasValue))
                {
                    throw new ArgumentException(
                        "Either maximum number of columns or maximum number of rows must be specified. Specify one of them.");
                }

                if (columnsMaxCount.HasValue)
                {
                    maxColumnsCount = Math.Max(1, columnsMaxCount.Value);
                }
                else
                {
                    maxRowsCount = Math.Max(1, rowsMaxCount.Value);
                }
            }
            else if (gridSharedColumns != null)
            {
                // With only one property set and no ':x' count, the count equals the number of
                // children, so all children go into a single row or column.
                maxColumnsCount = columnsMaxCount.HasValue ? columnsMaxCount.Value : childrenCount;
            }
            else
            {
                maxRowsCount = rowsMaxCount.HasValue ? rowsMaxCount.Value : childrenCount;
            }

            try
            {
                CalculateColumnsAndRowsCount(grid, maxColumnsCount, maxRowsCount, out var columnsCount, out var rowsCount);

                // check if one of the grid arrangement properties is attached to this instance,
                // in case it isn't use the RowMajor as a default approach
                CreateColumnsAndRows(grid, columnsCount, columnsFormattingString, rowsCount, rowsFormattingString);
                ArrangeChildren(grid, columnsCount, rowsCount);
            }
            catch (Exception ex)
            {
                throw new FormatException("The 'SharedSizeColumns' or 'SharedSizeRows' must be a name of shared size group" +
                    " with optional '{0}' format markup and may be followed by ':x'" +
                    " (where x specifies maximum number of columns or rows)\n", ex);
            }
        }

        private static void ParseSharedSizeProperty(string propertyValue, out string formattingString, out int? maxCount)
        {
            formattingString = string.Empty;
            maxCount = null;

            // if there is not a valid (e.g. empty) property value, there is nothing to do
            if (string.IsNullOrWhiteSpace(propertyValue))
            {
                // Empty input leaves an empty format string, so CreateColumnsAndRows emits 'Auto'
                // entries with no group.
                return;
            }

            var fields = propertyValue.Split(':');

            // 'SharedSizeGrouptName:{0}' is the default format string
            formattingString = fields[0].Insert(0, ":");

            if (fields.Length <= 1)
            {
                return;
            }

            var maxStringCount = fields[1];

            if (!string.IsNullOrEmpty(maxStringCount))
            {
                // A non-numeric count makes int.Parse throw, and the caller wraps that in a
                // FormatException.
                maxCount = int.Parse(maxStringCount, CultureInfo.InvariantCulture);
            }
        }

        private static void CalculateColumnsAndRowsCount(Grid grid, int? maxColumnsCount, int? maxRowsCount, out int columnsCount, out int rowsCount)
        {
            columnsCount = 0;
            rowsCount = 0;

            var childrenCount = grid.Children.Count;

            if (maxColumnsCount.HasValue)
            {
                columnsCount = maxColumnsCount.Value; // grid's total number of columns
                // Rounded-up division gives enough rows for every child. For 7 children and 3
                // columns, rows = Ceiling(7 / 3) = 3. With no children, Max keeps one row.
                rowsCount = Math.Max(1, (int)Math.Ceiling(((double)childrenCount) / columnsCount)); // rounded up
            }
            else if (maxRowsCount.HasValue)
            {
                rowsCount = maxRowsCount.Value; // grid's total number of rows
                // Same rule with the axes swapped. For 7 children and 2 rows, columns = Ceiling(7
                // / 2) = 4.
                columnsCount = Math.Max(1, (int)Math.Ceiling(((double)childrenCount) / rowsCount)); // rounded up
            }
        }

        private static void CreateColumnsAndRows(Grid grid, int columnsCount, string columnsFormattingString, int rowsCount, string rowsFormattingString)
        {
            var columnsStringBuilder = new StringBuilder();
            var rowsStringBuilder = new StringBuilder();

            for (var i = 0; i < columnsCount; i++)
            {
                // Every entry gets a leading comma, and the first one is removed afterwards. For 3
                // columns with ':C{0}', the result is 'Auto:C0,Auto:C1,Auto:C2'.
                columnsStringBuilder.Append(",");

                // only the last argument of SharedSizeColumns can have star formatting
                if (columnsFormattingString.EndsWith("*", StringComparison.Ordinal))
                {
                    columnsStringBuilder.Append("*");
                }
                else
                {
                    columnsStringBuilder.Append("Auto");
                    columnsStringBuilder.AppendFormat(CultureInfo.InvariantCulture, columnsFormattingString, i); // Example: :{0}
                }
            }

            // remove added ","
            if (columnsStringBuilder.Length > 0)
            {
                columnsStringBuilder.Remove(0, 1);
            }

            for (var i = 0; i < rowsCount; i++)
            {
                rowsStringBuilder.Append(",");

                // only the last argument of SharedSizeRows can have star formatting
                if (rowsFormattingString.EndsWith("*", StringComparison.Ordinal))
                {
                    rowsStringBuilder.Append("*");
                }
                else
                {
                    rowsStringBuilder.Append("Auto");
                    rowsStringBuilder.AppendFormat(CultureInfo.InvariantCulture, rowsFormattingString, i); // Example: :{0}
                }
            }

            // remove added ","
            if (rowsStringBuilder.Length > 0)
            {
                rowsStringBuilder.Remove(0, 1);
            }

            // the columns and rows do not have to computed again, they can be set directly through a default ':{0}' if no
            // format was provided. See CreateColumns and CreateRows
            grid.SetValue(ColumnsProperty, columnsStringBuilder.ToString());
            grid.SetValue(RowsProperty, rowsStringBuilder.ToString());
        }

        private static void ArrangeChildren(Grid grid, int columnsCount, int rowsCount)
        {
            var gridChildren = grid.Children;
            var gridChildrenCount = gridChildren.Count;
            // The default RowMajor applies when GridArrangement is not set on the grid.
            var gridArrangement = (GridArrangement)grid.GetValue(GridArrangementProperty);

            for (var i = 0; i < gridChildrenCount; i++)
            {
                var element = gridChildren[i];

                // Null entries keep their index position, so the children after them keep their
                // computed cells.
                if (element == null)
                {
                    continue;
                }

                int column = 0, row = 0;

                switch (gridArrangement)
                {
                    case GridArrangement.RowMajor:

                        // Row-major placement. For i = 5 and 3 columns, divx is 1.666, so row 1
                        // and column Round(0.666 * 3) = 2. Round absorbs the floating-point error
                        // in the fraction.
                        var divx = ((double)i) / columnsCount;
                        var floory = Math.Truncate(divx); // set this one to the row

                        row = (int)floory;
                        column = (int)Math.Round((divx - floory) * columnsCount);

                        break;

                    case GridArrangement.ColumnMajor:

                        // Column-major placement mirrors the row-major case. For i = 5 and 2 rows,
                        // divy is 2.5, so column 2 and row Round(0.5 * 2) = 1.
                        var divy = ((double)i) / rowsCount;
                        var floorx = Math.Truncate(divy); // set this one to the column

                        column = (int)floorx;
                        row = (int)Math.Round((divy - floorx) * rowsCount);

                        break;
                }

                element.SetValue(Grid.ColumnProperty, column);
                element.SetValue(Grid.RowProperty, row);
            }
        }

        private static void UndoSharedSizeProperties(Grid grid)
        {
            foreach (UIElement element in grid.Children)
            {
                element.ClearValue(Grid.ColumnProperty);
                element.ClearValue(Grid.RowProperty);
            }

            // Clearing these values runs the Columns and Rows callbacks, which clear the generated
            // definitions. New values are null and empty, so nothing is recreated.
            grid.ClearValue(ColumnsProperty);
            grid.ClearValue(RowsProperty);
        }
        #endregion
    }

    internal class GridExtensionsServiceProvider : IServiceProvider
    {
        private readonly Grid target;
        private readonly object targetProperty;

        public GridExtensionsServiceProvider(Grid target, object targetProperty)
        {
            this.target = target;
            this.targetProperty = targetProperty;
        }

        /// <summary>
        /// Supplies the services the resource markup extensions request when they are called
        /// outside a XAML load. Any other service type returns null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IProvideValueTarget))
            {
                return new GridExtensionsProvideValueTarget(this.target, this.targetProperty);
            }

            if (serviceType == typeof(IXamlSchemaContextProvider))
            {
                return new GridExtensionsXamlSchemaContextProvider();
            }

            if (serviceType == typeof(IAmbientProvider))
            {
                return new GridExtensionsAmbientProvider();
            }

            return null;
        }
    }

    internal class GridExtensionsProvideValueTarget : IProvideValueTarget
    {
        public GridExtensionsProvideValueTarget(Grid targetObject, object targetProperty)
        {
            this.TargetObject = targetObject;
            this.TargetProperty = targetProperty;
        }

        public object TargetObject { get; private set; }

        public object TargetProperty { get; private set; }
    }

    internal class GridExtensionsXamlSchemaContextProvider : IXamlSchemaContextProvider
    {
        public XamlSchemaContext SchemaContext
        {
            get
            {
                // Uses the WPF schema context, so type names resolve the same way as in loaded
                // XAML.
                return System.Windows.Markup.XamlReader.GetWpfSchemaContext();
            }
        }
    }
}
