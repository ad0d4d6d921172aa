/*
 * A ProgressBar subclass that colours a probe distance bar and derives status outputs from a set
 * of measurement flags. Changes to the placement, measuring, lag and measurement-taken flags run
 * Recalculate, which sets the label visibility, result description key, track brush, bar
 * background and faulty-state flag from the same inputs. A RealValue change only re-picks the
 * track brush, and a CanBeMeasured change only reruns the fault check. Template parts found in
 * OnApplyTemplate supply the background border and the widths used to place the bottom labels.
 * Those labels are rebuilt as TextBlocks on Loaded, or when their definitions are replaced after
 * load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class ProbeDistanceIndicator : ProgressBar
    {
        /// <summary>
        /// The brush properties have no change callbacks, so replacing a brush only takes effect
        /// the next time a recalculation runs. TrackBrush and BarBackground keep whichever brush
        /// was chosen at that point.
        /// </summary>
        public static readonly DependencyProperty BackgroundNotDoneBrushProperty =
             DependencyProperty.Register("BackgroundNotDoneBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty BackgroundPlacementCorrectBrushProperty =
            DependencyProperty.Register("BackgroundPlacementCorrectBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty MeasurementCorrectBrushProperty =
             DependencyProperty.Register("MeasurementCorrectBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty MeasurementIncorrectBrushProperty =
             DependencyProperty.Register("MeasurementIncorrectBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty MeasurementInProgressBrushProperty =
             DependencyProperty.Register("MeasurementInProgressBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty MeasurementInterruptedBrushProperty =
            DependencyProperty.Register("MeasurementInterruptedBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty TrackBrushProperty =
             DependencyProperty.Register("TrackBrush", typeof(Brush), typeof(ProbeDistanceIndicator));

        /// <summary>
        /// Only whether RealValue has a value is read in this class, not its number.
        /// </summary>
        public static readonly DependencyProperty RealValueProperty =
            DependencyProperty.Register("RealValue", typeof(double?), typeof(ProbeDistanceIndicator),
            new PropertyMetadata(OnRealValueChanged));

        public static readonly DependencyProperty IsPlacementCorrectProperty =
            DependencyProperty.Register("IsPlacementCorrect", typeof(bool), typeof(ProbeDistanceIndicator),
            new PropertyMetadata(OnIsPlacementCorrectChanged));

        public static readonly DependencyProperty IsBeingMeasuredProperty =
            DependencyProperty.Register("IsBeingMeasured", typeof(bool), typeof(ProbeDistanceIndicator),
            new PropertyMetadata(OnIsBeingMeasuredChanged));

        public static readonly DependencyProperty CanBeMeasuredProperty =
            DependencyProperty.Register("CanBeMeasured", typeof(bool), typeof(ProbeDistanceIndicator),
            new PropertyMetadata(OnCanBeMeasuredChanged));

        public static readonly DependencyProperty IsLagDetectedProperty =
           DependencyProperty.Register("IsLagDetected", typeof(bool), typeof(ProbeDistanceIndicator),
           new PropertyMetadata(OnIsLagDetectedChanged));

        public static readonly DependencyProperty ThresholdProperty =
            DependencyProperty.Register("Threshold", typeof(double), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty AnyMeasurementTakenProperty =
            DependencyProperty.Register("AnyMeasurementTaken", typeof(bool), typeof(ProbeDistanceIndicator),
            new PropertyMetadata(OnAnyMeasurementTakenChanged));

        /// <summary>
        /// ShowCorrectPlacementLabel, IsInFaultyState and ResultDescriptionKey are outputs written
        /// by the recalculation methods. Any value set from outside is overwritten on the next
        /// Recalculate or fault check.
        /// </summary>
        public static readonly DependencyProperty ShowCorrectPlacementLabelProperty =
            DependencyProperty.Register("ShowCorrectPlacementLabel", typeof(bool), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty IsInFaultyStateProperty =
            DependencyProperty.Register("IsInFaultyState", typeof(bool), typeof(ProbeDistanceIndicator));

        /// <summary>
        /// IsInSimulatedState has no callback, so flipping it alone changes nothing until another
        /// flag triggers Recalculate. When it is true, it forces the interrupted brush, hides the
        /// placement label, clears the description and clears the fault.
        /// </summary>
        public static readonly DependencyProperty IsInSimulatedStateProperty =
            DependencyProperty.Register("IsInSimulatedState", typeof(bool), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty ResultDescriptionKeyProperty =
            DependencyProperty.Register("ResultDescriptionKey", typeof(string), typeof(ProbeDistanceIndicator));

        /// <summary>
        /// Assigning a new array rebuilds the labels once the control is loaded. Changing items
        /// inside the same array raises no property change, so it rebuilds nothing.
        /// </summary>
        public static readonly DependencyProperty BottomLabelDefinitionsProperty =
            DependencyProperty.Register("BottomLabelDefinitions", typeof(DistanceLabel[]), typeof(ProbeDistanceIndicator),
            new PropertyMetadata(OnBottomLabelDefinitionsChanged));

        /// <summary>
        /// Built output: one TextBlock for each definition that has a TextKey, or null when there
        /// are no definitions. Only RefreshBottomLabels sets it.
        /// </summary>
        public static readonly DependencyProperty BottomLabelsProperty =
            DependencyProperty.Register("BottomLabels", typeof(TextBlock[]), typeof(ProbeDistanceIndicator));

        public static readonly DependencyProperty BottomLabelStyleProperty =
            DependencyProperty.Register("BottomLabelStyle", typeof(Style), typeof(ProbeDistanceIndicator));

        /// <summary>
        /// Resource keys put into ResultDescriptionKey when a stopped measurement ended in target
        /// or out of target.
        /// </summary>
        private const string MeasurementSuccessfulStringKey = "String.AutoFit.ProbeGuide.Description.MeasurementSuccessful";
        private const string MeasurementNotInTargetStringKey = "String.AutoFit.ProbeGuide.Description.NotInTarget";

        /// <summary>
        /// Set from the template in OnApplyTemplate. Each stays null if the template has no part by
        /// that name or the part has a different type.
        /// </summary>
        public FrameworkElement PART_Track;
        public FrameworkElement PART_Track_Wrapper;
        public Border BarBackground;

        public ProbeDistanceIndicator()
        {
            // Labels are built on Loaded because their positions need the template parts and the
            // laid-out ActualWidth of PART_Track.
            Loaded += OnLoaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PART_Track = GetTemplateChild("PART_Track") as FrameworkElement;
            PART_Track_Wrapper = GetTemplateChild("PART_Track_Wrapper") as FrameworkElement;
            BarBackground = GetTemplateChild("BarBackground") as Border;
            // Flags may have been set before the template existed, when RecalculateBackgroundBrush
            // returned early. Painting here brings BarBackground up to date.
            RecalculateBackgroundBrush();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RefreshBottomLabels(sender as ProbeDistanceIndicator);
        }

        public Brush BackgroundNotDoneBrush
        {
            get => GetValue(BackgroundNotDoneBrushProperty) as Brush;
            set => SetValue(BackgroundNotDoneBrushProperty, value);
        }

        public Brush BackgroundPlacementCorrectBrush
        {
            get => GetValue(BackgroundPlacementCorrectBrushProperty) as Brush;
            set => SetValue(BackgroundPlacementCorrectBrushProperty, value);
        }

        public Brush MeasurementCorrectBrush
        {
            get => GetValue(MeasurementCorrectBrushProperty) as Brush;
            set => SetValue(MeasurementCorrectBrushProperty, value);
        }

        public Brush MeasurementIncorrectBrush
        {
            get => GetValue(MeasurementIncorrectBrushProperty) as Brush;
            set => SetValue(MeasurementIncorrectBrushProperty, value);
        }

        public Brush MeasurementInProgressBrush
        {
            get => GetValue(MeasurementInProgressBrushProperty) as Brush;
            set => SetValue(MeasurementInProgressBrushProperty, value);
        }

        public Brush MeasurementInterruptedBrush
        {
            get => GetValue(MeasurementInterruptedBrushProperty) as Brush;
            set => SetValue(MeasurementInterruptedBrushProperty, value);
        }

        public Brush TrackBrush
        {
            get => GetValue(TrackBrushProperty) as Brush;
            set => SetValue(TrackBrushProperty, value);
        }

        public double? RealValue
        {
            get => GetValue(RealValueProperty) as double?;
            set => SetValue(RealValueProperty, value);
        }

        public bool IsPlacementCorrect
        {
            get => (bool)GetValue(IsPlacementCorrectProperty);
            set => SetValue(IsPlacementCorrectProperty, value);
        }

        public bool IsBeingMeasured
        {
            get => (bool)GetValue(IsBeingMeasuredProperty);
            set => SetValue(IsBeingMeasuredProperty, value);
        }

        public bool CanBeMeasured
        {
            get => (bool)GetValue(CanBeMeasuredProperty);
            set => SetValue(CanBeMeasuredProperty, value);
        }

        public bool IsLagDetected
        {
            get => (bool)GetValue(IsLagDetectedProperty);
            set => SetValue(IsLagDetectedProperty, value);
        }

        public double Threshold
        {
            get => (double)GetValue(ThresholdProperty);
            set => SetValue(ThresholdProperty, value);
        }

        public bool AnyMeasurementTaken
        {
            get => (bool)GetValue(AnyMeasurementTakenProperty);
            set => SetValue(AnyMeasurementTakenProperty, value);
        }

        public bool ShowCorrectPlacementLabel
        {
            get => (bool)GetValue(ShowCorrectPlacementLabelProperty);
            set => SetValue(ShowCorrectPlacementLabelProperty, value);
        }

        public bool IsInFaultyState
        {
            get => (bool)GetValue(IsInFaultyStateProperty);
            set => SetValue(IsInFaultyStateProperty, value);
        }

        public bool IsInSimulatedState
        {
            get => (bool)GetValue(IsInSimulatedStateProperty);
            set => SetValue(IsInSimulatedStateProperty, value);
        }

        public string ResultDescriptionKey
        {
            get => (string)GetValue(ResultDescriptionKeyProperty);
            set => SetValue(ResultDescriptionKeyProperty, value);
        }

        public DistanceLabel[] BottomLabelDefinitions
        {
            get => (DistanceLabel[])GetValue(BottomLabelDefinitionsProperty);
            set => SetValue(BottomLabelDefinitionsProperty, value);
        }

        public TextBlock[] BottomLabels
        {
            get => (TextBlock[])GetValue(BottomLabelsProperty);
            private set => SetValue(BottomLabelsProperty, value);
        }

        public Style BottomLabelStyle
        {
            get => GetValue(BottomLabelStyleProperty) as Style;
            set => SetValue(BottomLabelStyleProperty, value);
        }

        /// <summary>
        /// Only the track brush depends on RealValue, so a full Recalculate is not run here.
        /// </summary>
        private static void OnRealValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                (d as ProbeDistanceIndicator).RecalculateTrackBrush();
            }
        }

        private static void OnIsPlacementCorrectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProbeDistanceIndicator).Recalculate();
        }

        private static void OnIsBeingMeasuredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProbeDistanceIndicator).Recalculate();
        }

        /// <summary>
        /// A change here reruns only the fault check; brushes, the placement label and the
        /// description are left as they are.
        /// </summary>
        private static void OnCanBeMeasuredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProbeDistanceIndicator).CheckIfInFaultyState();
        }

        private static void OnIsLagDetectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProbeDistanceIndicator).Recalculate();
        }

        private static void OnAnyMeasurementTakenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProbeDistanceIndicator).Recalculate();
        }

        [LanguageChangeAware]
        private static void OnBottomLabelDefinitionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ratioSelector = d as ProbeDistanceIndicator;
            // Before load the track width is not settled, so the rebuild is left to OnLoaded.
            if (ratioSelector.IsLoaded)
            {
                RefreshBottomLabels(ratioSelector);
            }
        }

        /// <summary>
        /// The order here is required. BarBackground is only painted once OnApplyTemplate has
        /// found a Border named "BarBackground". The fault check runs
        /// last and reads the same flags, so it agrees with the brushes.
        /// </summary>
        public void Recalculate()
        {
            RecalculateCorrectPlacementLabelVisibility();
            SelectResultDescriptionContent();
            RecalculateTrackBrush();
            RecalculateBackgroundBrush();
            CheckIfInFaultyState();
        }

        public void RecalculateTrackBrush()
        {
            // Priority order: interrupted beats correct, which beats incorrect, which beats in
            // progress. Interrupted applies when simulated, when RealValue is null, before any
            // measurement, or when lag is detected. For example, correct placement with lag
            // detected gives the interrupted brush, not the correct one.
            if ((IsInSimulatedState) || (!RealValue.HasValue) || (!AnyMeasurementTaken) || (IsLagDetected))
            {
                TrackBrush = MeasurementInterruptedBrush;
                return;
            }
            if (IsPlacementCorrect)
            {
                TrackBrush = MeasurementCorrectBrush;
                return;
            }
            // Placement is already known to be incorrect here, so this test reduces to not
            // measuring. The final branch is reached only while measuring, so each call assigns
            // exactly one brush.
            if (!IsBeingMeasured && !IsPlacementCorrect)
            {
                TrackBrush = MeasurementIncorrectBrush;
                return;
            }
            if (IsBeingMeasured)
            {
                TrackBrush = MeasurementInProgressBrush;
            }
        }

        private void RecalculateBackgroundBrush()
        {
            if (BarBackground == null)
            {
                return;
            }
            // The background depends only on placement, not on simulation or lag, so a simulated
            // correct placement still shows the placement-correct background.
            if (IsPlacementCorrect)
            {
                BarBackground.Background = BackgroundPlacementCorrectBrush;
                return;
            }
            BarBackground.Background = BackgroundNotDoneBrush;
        }

        private void RecalculateCorrectPlacementLabelVisibility()
        {
            // The label shows only while a measurement is running with correct placement outside
            // simulation. Once that measurement stops, the label hides and
            // SelectResultDescriptionContent supplies the success key instead.
            ShowCorrectPlacementLabel = !IsInSimulatedState && IsPlacementCorrect && IsBeingMeasured;
        }

        public void CheckIfInFaultyState()
        {
            // Simulation, or no measurement yet, never counts as faulty. Otherwise a fault is
            // either a stopped measurement that ended out of target, or lag while measuring. For
            // example, measuring with correct placement and no lag gives false, and stopped with
            // correct placement also gives false.
            if (IsInSimulatedState || !AnyMeasurementTaken)
            {
                IsInFaultyState = false;
                return;
            }
            if (!IsBeingMeasured && !IsPlacementCorrect)
            {
                IsInFaultyState = true;
                return;
            }
            if (IsBeingMeasured && IsLagDetected)
            {
                IsInFaultyState = true;
                return;
            }
            IsInFaultyState = false;
        }

        private static void RefreshBottomLabels(ProbeDistanceIndicator indicator)
        {
            // Null or empty definitions clear the labels instead of leaving an older set on
            // screen.
            if (indicator.BottomLabelDefinitions == null || indicator.BottomLabelDefinitions.Length == 0)
            {
                indicator.BottomLabels = null;
                return;
            }

            var bottomLabelsList = new List<TextBlock>();
            foreach (var bottomLabelDefinition in indicator.BottomLabelDefinitions)
            {
                // Null entries and entries without a TextKey are skipped, so BottomLabels can be
                // shorter than BottomLabelDefinitions.
                if (bottomLabelDefinition?.TextKey == null)
                    continue;

                var rightMargin = GetRightMargin(indicator);
                // Example: Minimum 0, Maximum 10, track width 200 and position 2.5 give 50 pixels.
                // Adding a wrapper right margin of 8 gives 58, and BuildBottomLabel then takes off
                // half the label's width.
                var pixelPosition = ConvertValueToPixelPosition(bottomLabelDefinition.Position, indicator) + rightMargin;
                bottomLabelsList.Add(BuildBottomLabel(bottomLabelDefinition.TextKey, pixelPosition, indicator.BottomLabelStyle));
            }
            indicator.BottomLabels = bottomLabelsList.ToArray();
        }

        private static TextBlock BuildBottomLabel(string key, double pixelPosition, Style style)
        {
            // The key is turned into display text through KeyToResourceConverter with the
            // invariant culture.
            var text = (string)new KeyToResourceConverter().Convert(key, typeof(string), null, CultureInfo.InvariantCulture);
            var label = new TextBlock()
            {
                Text = text,
                Style = style
            };
            // Measuring with unbounded space gives the label's natural width. Half of it is
            // subtracted so the label is centred on its position; for example, a width of 20 turns
            // 58 into 48.
            label.Measure(new Size(double.MaxValue, double.MaxValue));
            if (label.DesiredSize.Width > 0)
            {
                var labelDesiredSizeHalfOfWidth = label.DesiredSize.Width / 2.0;
                pixelPosition -= labelDesiredSizeHalfOfWidth;
            }
            // With right alignment, the margin's Right value is the distance from the container's
            // right edge, so larger positions sit further left.
            label.HorizontalAlignment = HorizontalAlignment.Right;
            label.Margin = new Thickness()
            {
                Left = label.Margin.Left,
                Top = label.Margin.Top,
                Right = label.Margin.Right + pixelPosition,
                Bottom = label.Margin.Bottom
            };
            return label;
        }

        private static double ConvertValueToPixelPosition(double value, ProbeDistanceIndicator indicator)
        {
            // Linear map from the range Minimum..Maximum onto 0..ActualWidth of PART_Track. For
            // example, Minimum 0, Maximum 10, width 200 and value 2.5 give 50.
            var convertedValue = ((value - indicator.Minimum) * indicator.PART_Track.ActualWidth) / (indicator.Maximum - indicator.Minimum);
            return convertedValue;
        }

        private static double GetRightMargin(ProbeDistanceIndicator indicator)
        {
            return indicator.PART_Track_Wrapper.Margin.Right;
        }

        [LanguageChangeAware]
        private void SelectResultDescriptionContent()
        {
            // The description is blank in simulation, before any measurement, and while a
            // measurement is running. Only a stopped measurement yields a key, chosen by whether
            // placement is correct.
            if (IsInSimulatedState || !AnyMeasurementTaken)
            {
                ResultDescriptionKey = string.Empty;
                return;
            }
            if (!IsBeingMeasured)
            {
                if (IsPlacementCorrect)
                {
                    ResultDescriptionKey = MeasurementSuccessfulStringKey;
                }
                else
                {
                    ResultDescriptionKey = MeasurementNotInTargetStringKey;
                }
            }
            else
            {
                ResultDescriptionKey = string.Empty;
            }
        }
    }
}
