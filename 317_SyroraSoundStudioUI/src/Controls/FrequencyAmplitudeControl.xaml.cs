/*
 * Draws a bar chart of float values as one vector geometry. Setting BarValues runs a change
 * callback, which turns the new value into a float array and rebuilds a PathGeometry from it. Each
 * value becomes one closed rectangle, and the result is assigned to BarGeometryDrawing.Geometry. A
 * null or empty value clears the drawing.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public partial class FrequencyAmplitudeControl : UserControl
    {
        /// <summary>
        /// Each bar starts 6 units after the previous one (4 of bar plus 2 of gap). So bar n starts
        /// at x = 6n; the third bar covers x 12 to 16.
        /// </summary>
        private const double BarSpaceWidth = 2;
        private const double BarWidth = 4;
        public static readonly DependencyProperty BarValuesProperty =
            DependencyProperty.Register(nameof(BarValues), typeof(IList<float>), typeof(FrequencyAmplitudeControl), new PropertyMetadata(OnBarValuesPropertyChanged));

        private Geometry linesGeometry;

        private static void OnBarValuesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (FrequencyAmplitudeControl)d;
            // An array is passed on as is and any other list is copied with ToArray. Any other
            // value, including null, becomes null and clears the drawing.
            viewer.OnBarValuesChanged(e.NewValue as float[] ?? (e.NewValue as IList<float>)?.ToArray());
        }

        public FrequencyAmplitudeControl()
        {
            InitializeComponent();
        }

        public IList<float> BarValues
        {
            get => (IList<float>)GetValue(BarValuesProperty);
            set => SetValue(BarValuesProperty, value);
        }

        private Geometry CreateLinesGeometry(float[] lineValues)
        {
            var figures = new List<PathFigure>
            {
                // Initial empty figure to synchronize with new values adding to the geometry and to keep the brush static (always dotted).
                new PathFigure(new Point(0, 0), new[]
                {
                    new LineSegment(new Point(0, 1), true),
                }, true)
            };

            double x = 0;

            foreach (float lineValue in lineValues)
            {
                // The outline starts at the figure's start point (x, 0), goes up to the value,
                // across the bar width and back down to 0. Closing the figure seals the baseline.
                var segments = new PathSegment[]
                {
                    new PolyLineSegment(new[]
                    {
                        new Point(x, lineValue),
                        new Point(x + BarWidth, lineValue),
                        new Point(x + BarWidth, 0),
                    }, true),
                };

                var figure = new PathFigure(new Point(x, 0), segments, true);

                figures.Add(figure);

                x += BarWidth + BarSpaceWidth;
            }

            // Screen Y grows downward, so mirroring Y makes positive values rise above the
            // baseline.
            return new PathGeometry(figures)
            {
                Transform = new ScaleTransform(1, -1),
            };
        }

        private void OnBarValuesChanged(float[] newValues)
        {
            // Both fields are cleared together so the stored geometry and the displayed one stay
            // in step.
            if (newValues == null || newValues.Length == 0)
            {
                linesGeometry = null;
                BarGeometryDrawing.Geometry = null;
            }
            else
            {
                linesGeometry = CreateLinesGeometry(newValues);
                BarGeometryDrawing.Geometry = linesGeometry;
            }
        }
    }
}
