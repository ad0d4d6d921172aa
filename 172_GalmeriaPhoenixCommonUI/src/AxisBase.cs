namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Globalization;
    using Galmeria.Phoenix.Application.ApplicationCore;
    // using Galmeria.Phoenix.CommonUI.Controls.Graphs; (dead using, no part holds this namespace)

    using global::OxyPlot;
    using global::OxyPlot.Axes;

    using OxyPlot.Wpf;

    /// <summary>
    /// Base class for the general axes.
    /// </summary>
    public class AxisBase : OxyPlot.Wpf.Axis
    {
        /// <summary>
        /// The service is resolved lazily, on the first range change, not while the axis is being
        /// constructed.
        /// </summary>
        private readonly Lazy<IEventAggregator> eventAggregator = LazyServiceLocator.GetInstance<IEventAggregator>();

        /// <summary>
        /// The show axis property.
        /// </summary>
        public static readonly DependencyProperty ShowAxisProperty = DependencyProperty.Register(
            "ShowAxis",
            typeof(bool),
            typeof(AxisBase),
            new PropertyMetadata(true, AppearanceChanged));

        /// <summary>
        /// When false, the inner axis drops its labels and, for the audiological axis, its size as
        /// well. The default is true.
        /// </summary>
        public bool ShowAxis
        {
            get
            {
                return (bool)this.GetValue(ShowAxisProperty);
            }

            set
            {
                this.SetValue(ShowAxisProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the key that will be used to find the localized string
        /// </summary>
        public string LabelKeyFormatString
        {
            // This is a composite format string. It is formatted with the tick value and then
            // looked up as a translation key.
            get
            {
                return (string)this.GetValue(LabelKeyFormatStringProperty);
            }

            set
            {
                this.SetValue(LabelKeyFormatStringProperty, value);
            }
        }

        /// <summary>
        /// The keyName property.
        /// read more about dependency property on http://msdn.microsoft.com/en-us/library/system.windows.dependencyproperty.aspx
        /// </summary>
        public static readonly DependencyProperty LabelKeyFormatStringProperty = DependencyProperty.Register(
            "LabelKeyFormatString",
            typeof(string),
            typeof(AxisBase),
            new PropertyMetadata(null, OnLabelKeyFormatStringChanged));

        /// <summary>
        /// Check if we should set the LabelFormatter or clear it.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnLabelKeyFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting the key installs the translating formatter. Clearing it to null removes any
            // label formatter, including one set elsewhere.
            var axis = (AxisBase)d;
            if (e.NewValue != null)
            {
                axis.SetLabelFormatter();
            }
            else
            {
                axis.LabelFormatter = null;
            }
        }

        /// <summary>
        /// Gets or sets the title to labels placement.
        /// </summary>
        /// <value>
        /// The title to labels placement.
        /// </value>
        public TitleToLabelsPlacement TitleToLabelsPlacement
        {
            get { return (TitleToLabelsPlacement)this.GetValue(TitleToLabelsPlacementProperty); }
            set { this.SetValue(TitleToLabelsPlacementProperty, value); }
        }

        /// <summary>
        /// The title to labels placement property.
        /// </summary>
        public static readonly DependencyProperty TitleToLabelsPlacementProperty =
            DependencyProperty.Register(
                "TitleToLabelsPlacement",
                typeof(TitleToLabelsPlacement),
                typeof(AxisBase),
                new PropertyMetadata(TitleToLabelsPlacement.Inside, AppearanceChanged));

        /// <summary>
        /// Gets or sets the title angle.
        /// </summary>
        /// <value>
        /// The title angle.
        /// </value>
        public double TitleAngle
        {
            get { return (double)this.GetValue(TitleAngleProperty); }
            set { this.SetValue(TitleAngleProperty, value); }
        }

        /// <summary>
        /// The title angle property.
        /// </summary>
        public static readonly DependencyProperty TitleAngleProperty =
            DependencyProperty.Register("TitleAngle", typeof(double), typeof(AxisBase), new PropertyMetadata(0.0, AppearanceChanged));

        /// <summary>
        /// This value reaches only inner axes that implement IAxisLabelConfigurable. The others
        /// ignore it.
        /// </summary>
        public double? LabelMinimum
        {
            get { return (double?)this.GetValue(LabelMinimumProperty); }
            set { this.SetValue(LabelMinimumProperty, value); }
        }

        /// <summary>
        /// The label minimum property.
        /// </summary>
        public static readonly DependencyProperty LabelMinimumProperty =
            DependencyProperty.Register("LabelMinimum", typeof(double?), typeof(AxisBase), new PropertyMetadata(null, AppearanceChanged));

        /// <summary>
        /// Like LabelMinimum, this is passed on only to inner axes that implement
        /// IAxisLabelConfigurable.
        /// </summary>
        public double? LabelMaximum
        {
            get { return (double?)this.GetValue(LabelMaximumProperty); }
            set { this.SetValue(LabelMaximumProperty, value); }
        }

        /// <summary>
        /// The label maximum property.
        /// </summary>
        public static readonly DependencyProperty LabelMaximumProperty =
            DependencyProperty.Register("LabelMaximum", typeof(double?), typeof(AxisBase), new PropertyMetadata(null, AppearanceChanged));

        /// <summary>
        /// Like LabelMinimum, this is passed on only to inner axes that implement
        /// IAxisLabelConfigurable.
        /// </summary>
        public double? LabelStep
        {
            get
            {
                return (double?)this.GetValue(LabelStepProperty);
            }

            set
            {
                this.SetValue(LabelStepProperty, value);
            }
        }

        /// <summary>
        /// The label step property.
        /// </summary>
        public static readonly DependencyProperty LabelStepProperty =
            DependencyProperty.Register("LabelStep", typeof(double?), typeof(AxisBase), new PropertyMetadata(null, AppearanceChanged));

        /// <summary>
        /// Gets or sets the color of the Labels and the Unit of the axis.
        /// </summary>
        public Brush LabelBrush
        {
            // Only a SolidColorBrush is applied, and it becomes the text colour of the inner axis.
            // Other brush types are not used.
            get { return (Brush)this.GetValue(LabelBrushProperty); }
            set { this.SetValue(LabelBrushProperty, value); }
        }

        /// <summary>
        /// The label brush property.
        /// </summary>
        public static readonly DependencyProperty LabelBrushProperty =
            DependencyProperty.Register("LabelBrush", typeof(Brush), typeof(AxisBase), new PropertyMetadata(null, AppearanceChanged));

        /// <summary>
        /// The default of 0.5 centres the title along the axis. This value only takes effect on
        /// inner axes that implement IAxisTitleConfigurable.
        /// </summary>
        public double TitleHorizontalPosition
        {
            get { return (double)this.GetValue(TitleHorizontalPositionProperty); }
            set { this.SetValue(TitleHorizontalPositionProperty, value); }
        }

        /// <summary>
        /// The label horizontal position.
        /// </summary>
        public static readonly DependencyProperty TitleHorizontalPositionProperty =
            DependencyProperty.Register("TitleHorizontalPosition", typeof(double), typeof(AxisBase), new PropertyMetadata(0.5, AppearanceChanged));

        /// <summary>
        /// The default is 0.5, the centre.
        /// </summary>
        public double TitleVerticalPosition
        {
            get { return (double)this.GetValue(TitleVerticalPositionProperty); }
            set { this.SetValue(TitleVerticalPositionProperty, value); }
        }

        /// <summary>
        /// The label vertical position property.
        /// </summary>
        public static readonly DependencyProperty TitleVerticalPositionProperty =
            DependencyProperty.Register("TitleVerticalPosition", typeof(double), typeof(AxisBase), new PropertyMetadata(0.5, AppearanceChanged));

        /// <summary>
        /// The offset is added to the title position. The default is 0.
        /// </summary>
        public double TitleHorizontalOffset
        {
            get { return (double)this.GetValue(TitleHorizontalOffsetProperty); }
            set { this.SetValue(TitleHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// The label horizontal offset property.
        /// </summary>
        public static readonly DependencyProperty TitleHorizontalOffsetProperty =
            DependencyProperty.Register("TitleHorizontalOffset", typeof(double), typeof(AxisBase), new PropertyMetadata(0.0, AppearanceChanged));

        public double TitleVerticalOffset
        {
            get { return (double)this.GetValue(TitleVerticalOffsetProperty); }
            set { this.SetValue(TitleVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// The label vertical offset property.
        /// </summary>
        public static readonly DependencyProperty TitleVerticalOffsetProperty =
            DependencyProperty.Register("TitleVerticalOffset", typeof(double), typeof(AxisBase), new PropertyMetadata(0.0, AppearanceChanged));

        public OxyPlot.HorizontalAlignment TitleHorizontalAlignment
        {
            get { return (OxyPlot.HorizontalAlignment)this.GetValue(TitleHorizontalAlignmentProperty); }
            set { this.SetValue(TitleHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// The label horizontal alignment property.
        /// </summary>
        public static readonly DependencyProperty TitleHorizontalAlignmentProperty =
            DependencyProperty.Register("TitleHorizontalAlignment", typeof(OxyPlot.HorizontalAlignment), typeof(AxisBase), new PropertyMetadata(OxyPlot.HorizontalAlignment.Center, AppearanceChanged));

        public OxyPlot.VerticalAlignment TitleVerticalAlignment
        {
            get { return (OxyPlot.VerticalAlignment)this.GetValue(TitleVerticalAlignmentProperty); }

            set { this.SetValue(TitleVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// The label vertical alignment property.
        /// </summary>
        public static readonly DependencyProperty TitleVerticalAlignmentProperty =
            DependencyProperty.Register("TitleVerticalAlignment", typeof(OxyPlot.VerticalAlignment), typeof(AxisBase), new PropertyMetadata(OxyPlot.VerticalAlignment.Middle, AppearanceChanged));

        /// <summary>
        /// Gets the units count.
        /// </summary>
        /// <value>
        /// The units count that will be used to calculate the maximal value.
        /// IAxisUnitCalculations of the internalAxis will be used to calculate the count, otherwise one will be used as default.
        /// </value>
        public double UnitsCount
        {
            // This gives the number of axis units used to work out the maximum value. It falls
            // back to 1 when the inner axis does no unit calculation.
            get
            {
                var audiologicalAxisImplementation = this.InternalAxis as IAxisUnitCalculations;
                if (audiologicalAxisImplementation != null)
                {
                    return audiologicalAxisImplementation.GetUnitsCount();
                }

                return 1;
            }
        }

        /// <summary>
        /// Creates the model.
        /// </summary>
        /// <returns>The axis.</returns>
        public override OxyPlot.Axes.Axis CreateModel()
        {
            // Properties are pushed down before the inner axis is handed to the plot model, so the
            // model always sees the current WPF values.
            this.SynchronizeProperties();
            return this.InternalAxis;
        }

        /// <summary>
        /// Transfer dxf properties to the axis.
        /// </summary>
        protected override void SynchronizeProperties()
        {
            // Each block below writes only to the interfaces that the inner axis implements. Axes
            // that lack an interface keep their own defaults for those settings.
            base.SynchronizeProperties();
            if (this.InternalAxis is IAxisTitleConfigurable titleConfigurableAxis)
            {
                titleConfigurableAxis.TitleToLabelsPlacement = this.TitleToLabelsPlacement;
                titleConfigurableAxis.TitleAngle = this.TitleAngle;
                titleConfigurableAxis.TitleHorizontalPosition = this.TitleHorizontalPosition;
                titleConfigurableAxis.TitleVerticalPosition = this.TitleVerticalPosition;
                titleConfigurableAxis.TitleHorizontalOffset = this.TitleHorizontalOffset;
                titleConfigurableAxis.TitleVerticalOffset = this.TitleVerticalOffset;
                titleConfigurableAxis.TitleHorizontalAlignment = this.TitleHorizontalAlignment;
                titleConfigurableAxis.TitleVerticalAlignment = this.TitleVerticalAlignment;
            }

            if (this.InternalAxis is IAxisConfigurable axisConfigurable)
            {
                axisConfigurable.ShowAxis = this.ShowAxis;
                axisConfigurable.MinWidth = this.MinWidth;
            }
            if(this.InternalAxis is IAxisLabelConfigurable labelConfigurable)
            {
                labelConfigurable.LabelMinimum = this.LabelMinimum;
                labelConfigurable.LabelMaximum = this.LabelMaximum;
                labelConfigurable.LabelStep = this.LabelStep;
            }
            // A null LabelBrush, or a brush that is not solid, leaves the existing TextColor
            // unchanged.
            if (this.InternalAxis != null && this.LabelBrush is SolidColorBrush scb)
            {
                var col = scb.Color;
                var oc = OxyPlot.OxyColor.FromArgb(col.A, col.R, col.G, col.B);
                this.InternalAxis.TextColor = oc;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only changes to Minimum or Maximum are published. No details of the range are sent,
            // so listeners must read the axis again.
            if(e.Property == MinimumProperty || e.Property == MaximumProperty)
            {
                eventAggregator.Value.Publish(new AxisRangeChangedEvent());
            }
        }

        /// <summary>
        /// Sets the <see cref="OxyPlot.Wpf.Axis.LabelFormatter"/> with the label function.
        /// </summary>
        private void SetLabelFormatter()
        {
            this.LabelFormatter = this.FormatLabel;
        }

        /// <summary>
        /// Format a label based on the provided label key.
        /// </summary>
        /// <param name="val">The label key to lookup.</param>
        /// <returns>The translated format string associated with the provided key, or null if key lookup fails.</returns>
        private string FormatLabel(double val)
        {
            // The tick value is formatted into the key. For example, "Freq_{0}" with 500 gives
            // "Freq_500". The value uses invariant culture, so keys do not depend on the user's
            // locale.
            var labelKey = string.Format(CultureInfo.InvariantCulture, this.LabelKeyFormatString, val);
            // A per-value key is only tried when the format string actually contains a
            // placeholder. Otherwise the formatted key equals the format string.
            if (labelKey != this.LabelKeyFormatString && labelKey.TryGetString(null, out var result))
            {
                return result;
            }
            else if (this.LabelKeyFormatString.TryGetString(null, out result))
            {
                // Fallback: the format string itself is translated as one key, and the tick value
                // is inserted into the translated text.
                return string.Format(CultureInfo.InvariantCulture, result, val);
            } 
            // This is reached when neither lookup finds a translation.
            return null;
        }
    }
}
