namespace Galmeria.Phoenix.CommonUI
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using OxyPlot;
    using OxyPlot.Wpf;

    /// <summary>
    /// An axis that is set up for items with the be displayed easy.
    /// e.g. For chart diagrams where the x-axis has no numeric values.
    /// </summary>
    public class CategoryAxis : LinearAxis
    {
        /// <summary>
        /// The <see cref="GapWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GapWidthProperty =
            DependencyProperty.Register(
                "GapWidth", typeof(double), typeof(CategoryAxis), new UIPropertyMetadata(1.0));

        /// <summary>
        /// The <see cref="IsTickCentered"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTickCenteredProperty =
            DependencyProperty.Register(
                "IsTickCentered",
                typeof(bool),
                typeof(CategoryAxis),
                new PropertyMetadata(false, DataChanged));

        /// <summary>
        /// The <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(CategoryAxis), new PropertyMetadata(null, DataChanged));

        /// <summary>
        /// The <see cref="LabelKeyMemberPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelKeyMemberPathProperty =
            DependencyProperty.Register(
                "LabelKeyMemberPath", typeof(string), typeof(CategoryAxis), new PropertyMetadata(null, DataChanged));

        /// <summary>
        /// The <see cref="Labels"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register(
            "Labels",
            typeof(IList<string>),
            typeof(CategoryAxis),
            new PropertyMetadata(new List<string>(), DataChanged));

        /// <summary>
        /// Initializes static members of the <see cref="CategoryAxis"/> class.
        /// </summary>
        static CategoryAxis()
        {
            // These overrides change the defaults only for this type, and every one of them
            // triggers a data refresh through DataChanged. Categories sit at the bottom by
            // default, with no padding and one label per step.
            const OxyPlot.Axes.AxisPosition DefaultPosition = OxyPlot.Axes.AxisPosition.Bottom;
            PositionProperty.OverrideMetadata(
                typeof(CategoryAxis), new PropertyMetadata(DefaultPosition, DataChanged));

            const double DefaultMinimumPadding = 0;
            MinimumPaddingProperty.OverrideMetadata(
                typeof(CategoryAxis), new PropertyMetadata(DefaultMinimumPadding, DataChanged));

            const double DefaultMaximumPadding = 0;
            MaximumPaddingProperty.OverrideMetadata(
                typeof(CategoryAxis), new PropertyMetadata(DefaultMaximumPadding, DataChanged));

            // Default step size is 100% of the label-step
            const double DefaultStep = 1;
            MajorStepProperty.OverrideMetadata(
                typeof(CategoryAxis), new PropertyMetadata(DefaultStep, DataChanged));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryAxis"/> class.
        /// </summary>
        public CategoryAxis()
        {
            // Tick labels, hiding and title layout are all handled by the inner implementation.
            this.InternalAxis = new CategoryAxisImplementation();
            this.SetCurrentValue(LabelsProperty, new List<string>());
        }

        /// <summary>
        /// Gets or sets the gap width.
        /// </summary>
        /// <value>
        /// The gap width.
        /// </value>
        public double GapWidth
        {
            get { return (double)this.GetValue(GapWidthProperty); }
            set { this.SetValue(GapWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the token at the end of the <see cref="Labels"/> collection
        /// should be extended to the end of the axis.
        /// </summary>
        public bool IsTickCentered
        {
            get { return (bool)this.GetValue(IsTickCenteredProperty); }
            set { this.SetValue(IsTickCenteredProperty, value); }
        }

        /// <summary>
        /// Gets or sets the items source containing the labels for the axis.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the LabelKeyMemberPath.
        /// </summary>
        public string LabelKeyMemberPath
        {
            get
            {
                return (string)this.GetValue(LabelKeyMemberPathProperty);
            }

            set
            {
                this.SetValue(LabelKeyMemberPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the axis labels.
        /// </summary>
        /// <value>The labels.</value>
        public IList<string> Labels
        {
            get { return (IList<string>)this.GetValue(LabelsProperty); }
            set { this.SetValue(LabelsProperty, value); }
        }

        /// <summary>
        /// Make the wrapped axis in sync with the properties from this wrapper.
        /// </summary>
        protected override void SynchronizeProperties()
        {
            base.SynchronizeProperties();
            // The cast relies on the constructor having set a CategoryAxisImplementation. A
            // different InternalAxis would throw here.
            CategoryAxisImplementation internalAxis = (CategoryAxisImplementation)this.InternalAxis;
            internalAxis.IsTickCentered = this.IsTickCentered;
            internalAxis.ItemsSource = this.ItemsSource;
            internalAxis.LabelField = this.LabelKeyMemberPath;
            // The key format string comes from AxisBase. Here it is applied by the inner axis's
            // FormatValue, not through the AxisBase label formatter.
            internalAxis.LabelKeyFormatString = this.LabelKeyFormatString;
            internalAxis.GapWidth = this.GapWidth;

            // ItemsSource takes priority over Labels. A fixed Labels list is copied in only when
            // no items source is set.
            if (this.Labels != null && this.ItemsSource == null)
            {
                // The list is cleared first so that repeated synchronisation replaces the labels
                // and does not append duplicates.
                internalAxis.Labels.Clear();
                internalAxis.Labels.AddRange(this.Labels);
            }
        }
    }
}
