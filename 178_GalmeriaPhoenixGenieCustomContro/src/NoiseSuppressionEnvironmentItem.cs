/*
 * Turns a three-part star-sized grid definition into a scaled one: the middle share is multiplied
 * by Scale, and the space it gains or loses is taken from or given to the two outer shares
 * equally. BaseColumns and BaseRows are the inputs and Columns and Rows the outputs. Each base
 * change recomputes its own output with the current Scale, and a Scale change recomputes both. A
 * value written to Columns or Rows directly lasts only until the next base or scale change.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class NoiseSuppressionEnvironmentItem : ContentControl
    {
        #region Dependency properties
        public string BaseColumns
        {
            get => (string) GetValue(BaseColumnsProperty);
            set => SetValue(BaseColumnsProperty, value);
        }

        public static readonly DependencyProperty BaseColumnsProperty =
            DependencyProperty.Register("BaseColumns", typeof(string), typeof(NoiseSuppressionEnvironmentItem), new PropertyMetadata(null, OnBaseColumnsChanged));

        private static void OnBaseColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NoiseSuppressionEnvironmentItem view = (NoiseSuppressionEnvironmentItem) d;
            string newValue = (string) e.NewValue;
            // Scale's callback does not run for its default of 1.0, so this path reads the current
            // Scale, and the output comes out right whichever of base or scale is set first.
            view.Columns = Recalculate(newValue, view.Scale);
        }

        public string BaseRows
        {
            get => (string) GetValue(BaseRowsProperty);
            set => SetValue(BaseRowsProperty, value);
        }

        public static readonly DependencyProperty BaseRowsProperty =
            DependencyProperty.Register("BaseRows", typeof(string), typeof(NoiseSuppressionEnvironmentItem), new PropertyMetadata(null, OnBaseRowsChanged));

        private static void OnBaseRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NoiseSuppressionEnvironmentItem view = (NoiseSuppressionEnvironmentItem) d;
            string newValue = (string) e.NewValue;
            view.Rows = Recalculate(newValue, view.Scale);
        }

        public string Columns
        {
            get => (string) GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(string), typeof(NoiseSuppressionEnvironmentItem), new PropertyMetadata(null));

        public string Rows
        {
            get => (string) GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(string), typeof(NoiseSuppressionEnvironmentItem), new PropertyMetadata(null));

        public double Scale
        {
            get => (double) GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(NoiseSuppressionEnvironmentItem), new PropertyMetadata(1.0, OnScaleChanged));

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NoiseSuppressionEnvironmentItem view = (NoiseSuppressionEnvironmentItem) d;
            double scale = (double) e.NewValue;

            view.Columns = Recalculate(view.BaseColumns, scale);
            view.Rows = Recalculate(view.BaseRows, scale);
        }

        /// <summary>
        /// Expects text like "1*,2*,1*"; every '*' is stripped, and fewer than three parts or a
        /// part that is not a number throws. Example with "1*,2*,1*" and scale 0.5: middle 1, delta
        /// 0.5, result "1.5*,1*,1.5*", and the total stays 4.
        /// </summary>
        private static string Recalculate(string baseProperty, double scale)
        {
            if (baseProperty == null)
            {
                return null;
            }

            string[] parts = baseProperty.Replace("*", "").Split(',');
            double baseMiddle = double.Parse(parts[1], CultureInfo.InvariantCulture);
            double middle = baseMiddle * scale;
            double deltaMiddle = (baseMiddle - middle) / 2;

            // Outer shares are clamped at zero, which breaks the constant total: "1*,2*,1*" at
            // scale 3 gives middle 6 and delta -2, so both outer values of -1 become 0 and the
            // result "0*,6*,0*" totals 6 instead of 4.
            double trust = Math.Max(0, double.Parse(parts[0], CultureInfo.InvariantCulture) + deltaMiddle);
            double safe = Math.Max(0, double.Parse(parts[2], CultureInfo.InvariantCulture) + deltaMiddle);

            // Invariant culture keeps '.' as the decimal point, so the output parses back the same
            // way Recalculate reads its input.
            return string.Format(CultureInfo.InvariantCulture, "{0}*,{1}*,{2}*", trust, middle, safe);
        }
        #endregion
    }
}
