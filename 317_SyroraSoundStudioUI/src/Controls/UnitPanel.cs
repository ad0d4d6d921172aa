/*
 * A panel that places children by attached coordinates expressed as fractions of its shorter side.
 * `CartesianPosition` is the child's centre. `CartesianRadius` or `CartesianSize` set its size,
 * and the radius wins when both are set. Measure gives each child the size its properties ask for,
 * and arrange centres it on the scaled position. The NaN radius default and the `Size.Empty` size
 * default both mean "not set".
 */
namespace Syrora.SoundStudio.UI.Controls
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Panel supporting <c>CartesianRadius</c>, <c>CartesianPosition</c>, and <c>CartesianSize</c>
    /// attached properties in underlying original Panel.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class UnitPanel : Panel
    {
        /// <summary>
        /// NaN means unset. A change to this property re-runs the parent panel's measure and
        /// arrange.
        /// </summary>
        public static readonly DependencyProperty CartesianRadiusProperty =
        DependencyProperty.RegisterAttached(
        "CartesianRadius",
            typeof(double),
            typeof(UnitPanel),
            new FrameworkPropertyMetadata(
            double.NaN,
            FrameworkPropertyMetadataOptions.AffectsParentMeasure |
            FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static readonly DependencyProperty CartesianSizeProperty =
            DependencyProperty.RegisterAttached(
                "CartesianSize",
                typeof(Size),
                typeof(UnitPanel),
                new FrameworkPropertyMetadata(
                    Size.Empty,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// The default (0,0) centres the child on the panel's top-left corner.
        /// </summary>
        public static readonly DependencyProperty CartesianPositionProperty =
            DependencyProperty.RegisterAttached(
                "CartesianPosition",
                typeof(Point),
                typeof(UnitPanel),
                new FrameworkPropertyMetadata(
                    new Point(),
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static double GetCartesianRadius(DependencyObject obj)
        {
            return (double)obj.GetValue(CartesianRadiusProperty);
        }

        public static Point GetCartesianPosition(DependencyObject obj)
        {
            return (Point)obj.GetValue(CartesianPositionProperty);
        }

        public static Size GetCartesianSize(DependencyObject obj)
        {
            return (Size)obj.GetValue(CartesianSizeProperty);
        }

        public static void SetCartesianRadius(DependencyObject obj, double value)
        {
            obj.SetValue(CartesianRadiusProperty, value);
        }

        public static void SetCartesianPosition(DependencyObject obj, Point value)
        {
            obj.SetValue(CartesianPositionProperty, value);
        }

        public static void SetCartesianSize(DependencyObject obj, Size value)
        {
            obj.SetValue(CartesianSizeProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var minSide = Math.Min(finalSize.Width, finalSize.Height);

            foreach (UIElement child in Children)
            {
                var cp = GetCartesianPosition(child);
                var radius = GetCartesianRadius(child);
                var size = GetCartesianSize(child);
                var childFinalSize = child.DesiredSize;

                // The radius gives a square of side 2 × radius × minSide. The absolute value lets
                // negative inputs still give a positive size. Without a radius or size, the child
                // keeps the size it asked for in measure.
                if (!double.IsNaN(radius))
                {
                    childFinalSize = new Size(Math.Abs(2 * radius * minSide), Math.Abs(2 * radius * minSide));
                }
                else if (size != Size.Empty)
                {
                    childFinalSize = new Size(Math.Abs(size.Width * minSide), Math.Abs(size.Height * minSide));
                }

                // Shifts from centre to top-left. For minSide 200, position (0.5, 0.5) and radius
                // 0.1, the child is 40×40 and is placed at (80, 80). Children may extend past the
                // panel edges.
                var arrangeToNewLocation = new Point((cp.X * minSide) - childFinalSize.Width / 2.0, (cp.Y * minSide) - childFinalSize.Height / 2.0);

                child.Arrange(new Rect(arrangeToNewLocation, childFinalSize));
            }

            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var createSize = new Size(MinWidth, MinHeight);
            var minSide = Math.Min(availableSize.Width, availableSize.Height);

            foreach (UIElement child in Children)
            {
                // Children with neither radius nor size are measured with unlimited space and keep
                // their natural size. Under infinite available size, minSide is infinite too, so
                // sized children get infinite limits as well.
                var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
                var radius = GetCartesianRadius(child);
                var cartesianSize = GetCartesianSize(child);

                if (!double.IsNaN(radius))
                {
                    size = new Size(Math.Abs(2 * radius * minSide), Math.Abs(2 * radius * minSide));
                }
                else if (cartesianSize != Size.Empty)
                {
                    size = new Size(Math.Abs(cartesianSize.Width * minSide), Math.Abs(cartesianSize.Height * minSide));
                }

                child.Measure(size);

                // The desired size is the largest child size, but never below `MinWidth` and
                // `MinHeight`. It does not account for where the children are positioned.
                createSize.Width = Math.Max(createSize.Width, child.DesiredSize.Width);
                createSize.Height = Math.Max(createSize.Height, child.DesiredSize.Height);
            }

            return createSize;
        }
    }
}
