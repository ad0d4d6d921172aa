using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Custom Slider with two thumbs to represent Range between Min and Max
    /// </summary>
    [TemplatePart(Name = GridContainerPartName, Type = typeof(Grid))]
    [TemplatePart(Name = GridTicksPartName, Type = typeof(Grid))]
    [TemplatePart(Name = GridLabelsPartName, Type = typeof(Grid))]
    [TemplatePart(Name = SliderGroup1PartName, Type = typeof(Phoenix.CommonUI.PhoenixSlider))]
    [TemplatePart(Name = SliderGroup2PartName, Type = typeof(Phoenix.CommonUI.PhoenixSlider))]
    public class AgeGroupRangeSelector : Control
    {
        /// <summary>
        /// The name of the grid container part.
        /// </summary>
        private const string GridContainerPartName = "PART_GridContainer";

        /// <summary>
        /// The name of the grid ticks part.
        /// </summary>
        private const string GridTicksPartName = "PART_GridTicks";

        /// <summary>
        /// The name of the grid labels part.
        /// </summary>
        private const string GridLabelsPartName = "PART_GridLabels";

        /// <summary>
        /// The name of the slider group 1 part.
        /// </summary>
        private const string SliderGroup1PartName = "PART_SliderGroup1";

        /// <summary>
        /// The name of the slider group 2 part.
        /// </summary>
        private const string SliderGroup2PartName = "PART_SliderGroup2";

        /// <summary>
        /// Identifies the Ticks dependency property.
        /// </summary>
        public static readonly DependencyProperty TicksProperty = Slider.TicksProperty.AddOwner(typeof(AgeGroupRangeSelector), new FrameworkPropertyMetadata(OnTicksPropertyChanged));

        /// <summary>
        /// Identifies the DraggingGroup read-write dependency property.
        /// </summary>
        public static readonly DependencyProperty DraggingGroupProperty = DependencyProperty.Register("DraggingGroup", typeof(int), typeof(AgeGroupRangeSelector), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifies the Group1Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty Group1MinimumProperty = DependencyProperty.Register(nameof(Group1Minimum), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d, OnGroupMinMaxPropertyChanged));

        /// <summary>
        /// Identifies the Group1Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty Group1MaximumProperty = DependencyProperty.Register(nameof(Group1Maximum), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d, OnGroupMinMaxPropertyChanged));

        /// <summary>
        /// Identifies the Group1Value dependency property.
        /// </summary>
        public static readonly DependencyProperty Group1ValueProperty = DependencyProperty.Register(nameof(Group1Value), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d, OnGroup1ValuePropertyChanged));

        /// <summary>
        /// Identifies the Group2Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty Group2MinimumProperty = DependencyProperty.Register(nameof(Group2Minimum), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d, OnGroupMinMaxPropertyChanged));

        /// <summary>
        /// Identifies the Group2Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty Group2MaximumProperty = DependencyProperty.Register(nameof(Group2Maximum), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d, OnGroupMinMaxPropertyChanged));

        /// <summary>
        /// Identifies the Group2Value dependency property.
        /// </summary>
        public static readonly DependencyProperty Group2ValueProperty = DependencyProperty.Register(nameof(Group2Value), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d, OnGroup2ValuePropertyChanged));

        /// <summary>
        /// Identifies the Minimum property key.
        /// </summary>
        private static readonly DependencyPropertyKey MinimumPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Minimum), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d));

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = MinimumPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the Maximum property key.
        /// </summary>
        private static readonly DependencyPropertyKey MaximumPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Maximum), typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(0d));

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = MaximumPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the Group1Ticks property key.
        /// </summary>
        private static readonly DependencyPropertyKey Group1TicksPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Group1Ticks), typeof(DoubleCollection), typeof(AgeGroupRangeSelector), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Group1Ticks dependency property.
        /// </summary>
        public static readonly DependencyProperty Group1TicksProperty = Group1TicksPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the Group2Ticks property key.
        /// </summary>
        private static readonly DependencyPropertyKey Group2TicksPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Group2Ticks), typeof(DoubleCollection), typeof(AgeGroupRangeSelector), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Group2Ticks dependency property.
        /// </summary>
        public static readonly DependencyProperty Group2TicksProperty = Group2TicksPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the IsGroup1ValueAtMinimum property key.
        /// </summary>
        private static readonly DependencyPropertyKey IsGroup1ValueAtMinimumPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsGroup1ValueAtMinimum), typeof(bool), typeof(AgeGroupRangeSelector), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsGroup1ValueAtMinimum dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroup1ValueAtMinimumProperty = IsGroup1ValueAtMinimumPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the IsGroup1ValueAtMaximum property key.
        /// </summary>
        private static readonly DependencyPropertyKey IsGroup1ValueAtMaximumPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsGroup1ValueAtMaximum), typeof(bool), typeof(AgeGroupRangeSelector), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsGroup1ValueAtMaximum dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroup1ValueAtMaximumProperty = IsGroup1ValueAtMaximumPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the IsGroup2ValueAtMinimum property key.
        /// </summary>
        private static readonly DependencyPropertyKey IsGroup2ValueAtMinimumPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsGroup2ValueAtMinimum), typeof(bool), typeof(AgeGroupRangeSelector), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsGroup2ValueAtMinimum dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroup2ValueAtMinimumProperty = IsGroup2ValueAtMinimumPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the IsGroup2ValueAtMaximum property key.
        /// </summary>
        private static readonly DependencyPropertyKey IsGroup2ValueAtMaximumPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsGroup2ValueAtMaximum), typeof(bool), typeof(AgeGroupRangeSelector), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsGroup2ValueAtMaximum dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroup2ValueAtMaximumProperty = IsGroup2ValueAtMaximumPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the GroupNumber attached property.
        /// </summary>
        public static readonly DependencyProperty GroupNumberProperty = DependencyProperty.RegisterAttached("GroupNumber", typeof(int), typeof(AgeGroupRangeSelector), new PropertyMetadata(-1));

        /// <summary>
        /// Identifies the GroupTick attached property.
        /// </summary>
        public static readonly DependencyProperty GroupTickProperty = DependencyProperty.RegisterAttached("GroupTick", typeof(double), typeof(AgeGroupRangeSelector), new PropertyMetadata(-1d));

        /// <summary>
        /// The grid container template part.
        /// </summary>
        private Grid gridContainer;

        /// <summary>
        /// The grid ticks template part.
        /// </summary>
        private Grid gridTicks;

        /// <summary>
        /// The grid labels template part.
        /// </summary>
        private Grid gridLabels;

        /// <summary>
        /// The slider of the first range.
        /// </summary>
        private Phoenix.CommonUI.PhoenixSlider sliderGroup1;

        /// <summary>
        /// The slider of the second range.
        /// </summary>
        private Phoenix.CommonUI.PhoenixSlider sliderGroup2;

        /// <summary>
        /// Initializes the <see cref="AgeGroupRangeSelector"/> class.
        /// </summary>
        static AgeGroupRangeSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AgeGroupRangeSelector), new FrameworkPropertyMetadata(typeof(AgeGroupRangeSelector)));
        }

        /// <summary>
        /// Raises when the ticks propertie's value is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">A <see cref="DependencyPropertyChangedEventArgs"/> containing the event data.</param>
        private static void OnTicksPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((AgeGroupRangeSelector)sender).UpdateTicks();
            ((AgeGroupRangeSelector)sender).InitializeRangeSelector();
        }

        /// <summary>
        /// Raises when the group minimum or maximum property value has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">A <see cref="DependencyPropertyChangedEventArgs"/> containing the event data.</param>
        private static void OnGroupMinMaxPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((AgeGroupRangeSelector)sender).UpdateTicks();
            ((AgeGroupRangeSelector)sender).InitializeRangeSelector();
        }

        /// <summary>
        /// Gets or sets the collection of tick marks for the age group range selector.
        /// </summary>
        public DoubleCollection Ticks
        {
            get => (DoubleCollection)GetValue(TicksProperty);
            set => SetValue(TicksProperty, value);
        }

        /// <summary>
        /// Gets or sets the group that a <see cref="PhoenixSlider"/> is dragging.
        /// </summary>
        public int DraggingGroup
        {
            get => (int)GetValue(DraggingGroupProperty);
            set => SetValue(DraggingGroupProperty, value);
        }

        /// <summary>
        /// Gets the minimum age of the selector's ticks collection.
        /// </summary>
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            private set => SetValue(MinimumPropertyKey, value);
        }

        /// <summary>
        /// Gets the maximum age of the selector's ticks collection.
        /// </summary>
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            private set => SetValue(MaximumPropertyKey, value);
        }

        /// <summary>
        /// Gets or sets the minimum value of the first range.
        /// </summary>
        public double Group1Minimum
        {
            get => (double)GetValue(Group1MinimumProperty);
            set => SetValue(Group1MinimumProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum value of the first range.
        /// </summary>
        public double Group1Maximum
        {
            get => (double)GetValue(Group1MaximumProperty);
            set => SetValue(Group1MaximumProperty, value);
        }

        /// <summary>
        /// Gets or sets the value of the first range.
        /// </summary>
        public double Group1Value
        {
            get => (double)GetValue(Group1ValueProperty);
            set => SetValue(Group1ValueProperty, value);
        }

        /// <summary>
        /// Gets the list of tick marks within the selector's first range.
        /// </summary>
        public DoubleCollection Group1Ticks
        {
            get => (DoubleCollection)GetValue(Group1TicksProperty);
            private set => SetValue(Group1TicksPropertyKey, value);
        }

        /// <summary>
        /// Gets or sets the minimum value of the second range.
        /// </summary>
        public double Group2Minimum
        {
            get => (double)GetValue(Group2MinimumProperty);
            set => SetValue(Group2MinimumProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum value of the second range.
        /// </summary>
        public double Group2Maximum
        {
            get => (double)GetValue(Group2MaximumProperty);
            set => SetValue(Group2MaximumProperty, value);
        }

        /// <summary>
        /// Gets or sets the value of the second range.
        /// </summary>
        public double Group2Value
        {
            get => (double)GetValue(Group2ValueProperty);
            set => SetValue(Group2ValueProperty, value);
        }

        /// <summary>
        /// Gets the list of tick marks within the selector's second range.
        /// </summary>
        public DoubleCollection Group2Ticks
        {
            get => (DoubleCollection)GetValue(Group2TicksProperty);
            private set => SetValue(Group2TicksPropertyKey, value);
        }

        /// <summary>
        /// Gets a value indicating whether the first range value is currently at its minimum.
        /// </summary>
        public bool IsGroup1ValueAtMinimum
        {
            get => (bool)GetValue(IsGroup1ValueAtMinimumProperty);
            private set => SetValue(IsGroup1ValueAtMinimumPropertyKey, value);
        }

        /// <summary>
        /// Gets a value indicating whether the first range value is currently at its maximum.
        /// </summary>
        public bool IsGroup1ValueAtMaximum
        {
            get => (bool)GetValue(IsGroup1ValueAtMaximumProperty);
            private set => SetValue(IsGroup1ValueAtMaximumPropertyKey, value);
        }

        /// <summary>
        /// Gets a value indicating whether the second range value is currently at its minimum.
        /// </summary>
        public bool IsGroup2ValueAtMinimum
        {
            get => (bool)GetValue(IsGroup2ValueAtMinimumProperty);
            private set => SetValue(IsGroup2ValueAtMinimumPropertyKey, value);
        }

        /// <summary>
        /// Gets a value indicating whether the second range value is currently at its maximum.
        /// </summary>
        public bool IsGroup2ValueAtMaximum
        {
            get => (bool)GetValue(IsGroup2ValueAtMaximumProperty);
            private set => SetValue(IsGroup2ValueAtMaximumPropertyKey, value);
        }

        /// <summary>
        /// Sets the value of the <see cref="GroupNumberProperty"/> attached property for the specified dependency object.
        /// </summary>
        /// <param name="element">The dependency object that represents the ticks element.</param>
        /// <param name="value">The value of the <see cref="GroupNumberProperty"/> attached property.</param>
        public static void SetGroupNumber(DependencyObject element, int value)
        {
            element.SetValue(GroupNumberProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="GroupNumberProperty"/> attached property for the specified dependency object.
        /// </summary>
        /// <param name="element">The dependency object that represents the ticks element.</param>
        /// <returns>The value of the <see cref="GroupNumberProperty"/> attached property.</returns>
        public static int GetGroupNumber(DependencyObject element)
        {
            return (int)element.GetValue(GroupNumberProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="GroupTickProperty"/> attached property for the specified dependency object.
        /// </summary>
        /// <param name="element">The dependency object that represents the ticks element.</param>
        /// <param name="value">The value of the <see cref="GroupTickProperty"/> attached property.</param>
        public static void SetGroupTick(DependencyObject element, double value)
        {
            element.SetValue(GroupTickProperty, value);
        }

        /// <summary>
        /// Gets the value of the <see cref="GroupTickProperty"/> attached property for the specified dependency object.
        /// </summary>
        /// <param name="element">The dependency object that represents the ticks element.</param>
        /// <returns>The value of the <see cref="GroupTickProperty"/> attached property.</returns>
        public static double GetGroupTick(DependencyObject element)
        {
            return (double)element.GetValue(GroupTickProperty);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes call <see cref="FrameworkElement.ApplyTemplate"/>.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The handlers from the previous template are detached first, so re-templating leaves
            // no stale IsDragging subscription holding the old sliders.
            if (sliderGroup1 is not null)
            {
                DependencyPropertyDescriptor.FromProperty(Phoenix.CommonUI.PhoenixSlider.IsDraggingProperty, typeof(Phoenix.CommonUI.PhoenixSlider)).RemoveValueChanged(sliderGroup1, OnSliderGroupDraggingGroupChanged);
            }

            if (sliderGroup2 is not null)
            {
                DependencyPropertyDescriptor.FromProperty(Phoenix.CommonUI.PhoenixSlider.IsDraggingProperty, typeof(Phoenix.CommonUI.PhoenixSlider)).RemoveValueChanged(sliderGroup2, OnSliderGroupDraggingGroupChanged);
            }

            base.OnApplyTemplate();

            // Every part may be missing from a custom template; each field is then null and the
            // methods that need it return early instead of failing.
            gridContainer = GetTemplateChild(GridContainerPartName) as Grid;
            gridTicks = GetTemplateChild(GridTicksPartName) as Grid;
            gridLabels = GetTemplateChild(GridLabelsPartName) as Grid;
            sliderGroup1 = GetTemplateChild(SliderGroup1PartName) as Phoenix.CommonUI.PhoenixSlider;
            sliderGroup2 = GetTemplateChild(SliderGroup2PartName) as Phoenix.CommonUI.PhoenixSlider;

            if (sliderGroup1 is not null)
            {
                DependencyPropertyDescriptor.FromProperty(Phoenix.CommonUI.PhoenixSlider.IsDraggingProperty, typeof(Phoenix.CommonUI.PhoenixSlider)).AddValueChanged(sliderGroup1, OnSliderGroupDraggingGroupChanged);
            }

            if (sliderGroup2 is not null)
            {
                DependencyPropertyDescriptor.FromProperty(Phoenix.CommonUI.PhoenixSlider.IsDraggingProperty, typeof(Phoenix.CommonUI.PhoenixSlider)).AddValueChanged(sliderGroup2, OnSliderGroupDraggingGroupChanged);
            }

            // Ticks must be recomputed before the layout is built, because InitializeRangeSelector
            // reads Minimum, Maximum and the group tick lists.
            UpdateTicks();
            InitializeRangeSelector();
        }

        /// <summary>
        /// Raises when the group 1 value's value is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">A <see cref="DependencyPropertyChangedEventArgs"/> containing the event data.</param>
        private static void OnGroup1ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((AgeGroupRangeSelector)sender).OnGroup1ValueChanged((double)args.NewValue);
        }

        /// <summary>
        /// Raises when the group 2 value's value is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">A <see cref="DependencyPropertyChangedEventArgs"/> containing the event data.</param>
        private static void OnGroup2ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((AgeGroupRangeSelector)sender).OnGroup2ValueChanged((double)args.NewValue);
        }

        /// <summary>
        /// Raised when any <see cref="PhoenixSlider"/> part's <see cref="Phoenix.CommonUI.PhoenixSlider.IsDragging"/> property value changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        private void OnSliderGroupDraggingGroupChanged(object sender, EventArgs e)
        {
            // Both sliders must exist, otherwise DraggingGroup keeps its last value.
            if (sliderGroup1 is not null && sliderGroup2 is not null)
            {
                // Once neither slider is dragging, the group is reset to 0 whichever slider raised
                // the change, so a drag ending on one slider clears the state.
                if (!sliderGroup1.IsDragging && !sliderGroup2.IsDragging)
                {
                    DraggingGroup = 0;

                    return;
                }

                // The sender is cast directly, so this handler must only be attached to
                // PhoenixSlider instances.
                var slider = (Phoenix.CommonUI.PhoenixSlider)sender;

                if (ReferenceEquals(slider, sliderGroup1))
                {
                    DraggingGroup = 1;

                    return;
                }
                else if (ReferenceEquals(slider, sliderGroup2))
                {
                    DraggingGroup = 2;

                    return;
                }

                // Reached only when the sender is neither current slider, for example an old
                // slider whose handler was not removed.
                DraggingGroup = 0;
            }
        }

        /// <summary>
        /// Handles the case when the value of Group1Value changes.
        /// </summary>
        /// <param name="newValue">The new value of Group1Value.</param>
        private void OnGroup1ValueChanged(double newValue)
        {
            // Comparing against double.Epsilon is in effect exact equality, so a value like
            // 17.9999999 does not count as at the minimum.
            IsGroup1ValueAtMinimum = Math.Abs(Group1Minimum - newValue) < double.Epsilon;
            // The flags are refreshed only when the value changes, so changing Group1Minimum or
            // Group1Maximum alone leaves them stale until the next value change.
            IsGroup1ValueAtMaximum = Math.Abs(Group1Maximum - newValue) < double.Epsilon;
        }

        /// <summary>
        /// Handles the case when the value of Group2Value changes.
        /// </summary>
        /// <param name="newValue">The new value of Group2Value.</param>
        private void OnGroup2ValueChanged(double newValue)
        {
            // Same exact-match rule as for group 1; only a change of Group2Value refreshes these
            // flags.
            IsGroup2ValueAtMinimum = Math.Abs(Group2Minimum - newValue) < double.Epsilon;
            IsGroup2ValueAtMaximum = Math.Abs(Group2Maximum - newValue) < double.Epsilon;
        }

        /// <summary>
        /// Updates the ticks based on the minimum and maximum values of the Group1 and Group2 ranges,
        /// as well as the Ticks property value.
        /// </summary>
        private void UpdateTicks()
        {
            var ticks = Ticks;

            // With no ticks the scale collapses to a single point at 0, so Min and Max below never
            // run on an empty sequence.
            if (ticks.IsNullOrEmpty())
            {
                ticks = new DoubleCollection { 0 };
            }

            // Minimum and Maximum come from the tick values, not from the group bounds; group
            // bounds outside the ticks make the outer column widths negative.
            Minimum = ticks.Min();
            Maximum = ticks.Max();

            // Both bounds are inclusive. With ticks {0, 6, 12, 18} and a group from 6 to 18, the
            // group ticks are {6, 12, 18}.
            Group1Ticks = new DoubleCollection(ticks.Where(t => Group1Minimum <= t && t <= Group1Maximum));
            Group2Ticks = new DoubleCollection(ticks.Where(t => Group2Minimum <= t && t <= Group2Maximum));
        }

        /// <summary>
        /// Initializes the range selector based on the template parts and ticks.
        /// Custom grid-based method used in place of a Canvas to avoid use of
        /// explicit width for slider widgets.
        /// </summary>
        private void InitializeRangeSelector()
        {
            // Layout needs the container and both sliders; if any is missing nothing is laid out
            // and the tick and label grids are not built either.
            if (gridContainer == null)
            {
                return;
            }

            if (sliderGroup1 == null)
            {
                return;
            }

            if (sliderGroup2 == null)
            {
                return;
            }

            // The five star columns split the scale at Group1Minimum, Group2Minimum, Group1Maximum
            // and Group2Maximum, so the groups must overlap in that order. With Minimum 0, groups
            // 6 to 18 and 12 to 30, and Maximum 40, the widths are 6, 6, 6, 12 and 10. A negative
            // width is clamped to 0.
            gridContainer.ColumnDefinitions.Clear();
            gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(0, Group1Minimum - Minimum), GridUnitType.Star) });
            gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(0, Group2Minimum - Group1Minimum), GridUnitType.Star) });
            gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(0, Group1Maximum - Group2Minimum), GridUnitType.Star) });
            gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(0, Group2Maximum - Group1Maximum), GridUnitType.Star) });
            gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(0, Maximum - Group2Maximum), GridUnitType.Star) });

            // Slider 1 spans columns 1 and 2, from Group1Minimum to Group1Maximum. It shares
            // column 2, the overlap, with slider 2.
            Grid.SetColumn(sliderGroup1, 1);
            Grid.SetColumnSpan(sliderGroup1, 2);
            // The range is set before Value so the value is coerced into the new range rather than
            // the old one.
            sliderGroup1.Minimum = Group1Minimum;
            sliderGroup1.Maximum = Group1Maximum;
            sliderGroup1.Value = Group1Value;

            Grid.SetColumn(sliderGroup2, 2);
            Grid.SetColumnSpan(sliderGroup2, 2);
            sliderGroup2.Minimum = Group2Minimum;
            sliderGroup2.Maximum = Group2Maximum;
            sliderGroup2.Value = Group2Value;

            // A null group tick list falls back to a single tick at 0 so the slider always
            // receives a collection.
            sliderGroup1.Ticks = new DoubleCollection((IEnumerable<double>)Group1Ticks ?? new double[] { 0 });
            sliderGroup2.Ticks = new DoubleCollection((IEnumerable<double>)Group2Ticks ?? new double[] { 0 });

            // Any handler from an earlier call is removed first, so every change runs the sync
            // once.
            sliderGroup1.ValueChanged -= OnSliderGroup1ValueChanged;
            sliderGroup2.ValueChanged -= OnSliderGroup2ValueChanged;
            sliderGroup1.ValueChanged += OnSliderGroup1ValueChanged;
            sliderGroup2.ValueChanged += OnSliderGroup2ValueChanged;

            UpdateGridTicks();
            UpdateGridLabels();
        }

        /// <summary>
        /// Initializes the ticks on the grid representing the selector's ranges.
        /// </summary>
        private void UpdateGridTicks()
        {
            if (gridTicks == null)
            {
                return;
            }

            // The tick grid spans all five container columns, so its star widths map onto the full
            // Minimum to Maximum scale.
            Grid.SetColumnSpan(gridTicks, 5);
            gridTicks.ColumnDefinitions.Clear();
            gridTicks.Children.Clear();

            // With no ticks or two or fewer ticks no tick columns are built. The loop assumes
            // Ticks is sorted ascending; unsorted ticks give negative widths.
            if (Ticks?.Count > 2)
            {
                // Each column covers one gap between neighbouring ticks; with n ticks there are n
                // - 1 columns and the last tick gets no marker. Ticks {0, 6, 12} give widths 6 and
                // 6.
                for (int i = 0; i < Ticks.Count - 1; i++)
                {
                    gridTicks.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Ticks[i + 1] - Ticks[i], GridUnitType.Star) });

                    var ti = new Border();
                    // The tick value is attached so the template can style or label the marker by
                    // its position.
                    SetGroupTick(ti, Ticks[i]);
                    Grid.SetColumn(ti, i);
                    gridTicks.Children.Add(ti);
                }
            }
        }

        /// <summary>
        /// Initializes the labels on the grid representing the selector's ranges.
        /// </summary>
        private void UpdateGridLabels()
        {
            if (gridLabels == null)
            {
                return;
            }

            Grid.SetColumn(gridLabels, 0);
            Grid.SetColumnSpan(gridLabels, 5);
            gridLabels.ColumnDefinitions.Clear();
            gridLabels.Children.Clear();

            if (Ticks?.Count > 2)
            {
                for (int i = 0; i < Ticks.Count - 1; i++)
                {
                    gridLabels.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Ticks[i + 1] - Ticks[i], GridUnitType.Star) });

                    // The first tick gets no label. Each later label sits across the two columns
                    // that meet at its tick, which centres it on the tick boundary.
                    if (i <= 0)
                    {
                        continue;
                    }

                    var ti = new TextBlock();
                    SetGroupTick(ti, Ticks[i]);
                    Grid.SetColumn(ti, i - 1);
                    Grid.SetColumnSpan(ti, 2);
                    gridLabels.Children.Add(ti);
                }
            }
        }

        /// <summary>
        /// Attempts to sync other sliders when the value of one slider is changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void OnSliderGroup1ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps group 2 strictly above group 1: when slider 1 reaches or passes slider 2,
            // slider 2 jumps to its next higher tick.
            if (e.NewValue >= sliderGroup2.Value)
            {
                // When slider 2 has no tick above the new value, for example when slider 1 reaches
                // Group2Maximum, slider 2 takes the new value itself.
                sliderGroup2.Value = GetNextTick(sliderGroup2.Ticks, e.NewValue);
            }
        }

        /// <summary>
        /// Attempts to sync other sliders when the value of one slider is changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void OnSliderGroup2ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps group 1 strictly below group 2; this can re-enter the group 1 handler, which
            // stops because the new value is then lower.
            if (e.NewValue <= sliderGroup1.Value)
            {
                // When slider 1 has no tick below the new value, slider 1 takes the new value
                // itself.
                sliderGroup1.Value = GetPreviousTick(sliderGroup1.Ticks, e.NewValue);
            }
        }

        /// <summary>
        /// Gets the tick greater than the current tick.
        /// </summary>
        /// <param name="ticks">The ticks to get the next tick value from.</param>
        /// <param name="currentTick">The current/starting tick.</param>
        /// <returns>The next tick value</returns>
        private static double GetNextTick(DoubleCollection ticks, double currentTick)
        {
            // Uses a strict comparison so a value that sits on a tick moves on to the next one.
            // Ticks {6, 12, 18} and 12 give 18.
            return ticks.Where(t => t > currentTick).DefaultIfEmpty(currentTick).Min();
        }

        /// <summary>
        /// Gets the tick less than the current tick.
        /// </summary>
        /// <param name="ticks">The ticks to get the previous tick value from.</param>
        /// <param name="currentTick">The current/ending tick.</param>
        /// <returns>The previous tick value</returns>
        private static double GetPreviousTick(DoubleCollection ticks, double currentTick)
        {
            // Ticks {6, 12, 18} and 12 give 6; with no lower tick the current value is returned.
            return ticks.Where(t => t < currentTick).DefaultIfEmpty(currentTick).Max();
        }
    }
}
