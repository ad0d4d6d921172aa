// Stand-in for WPF's System.Windows.Point and Size (WindowsBase): only the members the project calls.
namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Size
    {
        private double width;
        private double height;

        /// <summary>A size of the given width and height; neither may be negative.</summary>
        public Size(double width, double height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Width and Height must be non-negative.");
            }

            this.width = width;
            this.height = height;
        }

        /// <summary>The empty size (WPF's: both dimensions negative infinity).</summary>
        public static Size Empty => new Size { width = double.NegativeInfinity, height = double.NegativeInfinity };

        public double Width => width;

        public double Height => height;
    }
}
