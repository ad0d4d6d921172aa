using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Sizes of the monitor that shows a point (or the main window), from the screens Windows reports.
    /// </summary>
    public static class MonitorHelper
    {
        /// <summary>
        /// The full size and the work-area size (without task bar) of the monitor containing <paramref name="point"/>.
        /// </summary>
        public static (Size Resolution, Size WorkArea) GetScreenResolution(Point point)
        {
            if (double.IsNaN(point.X) || double.IsNaN(point.Y))
            {
                return (Size.Empty, Size.Empty);
            }

            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            return (new Size(screen.Bounds.Width, screen.Bounds.Height), new Size(screen.WorkingArea.Width, screen.WorkingArea.Height));
        }

        /// <summary>
        /// Work-area size of the monitor showing the main window (the primary monitor when there is none).
        /// </summary>
        public static Size CurrentMonitorWorkAreaSize
        {
            get
            {
                var window = System.Windows.Application.Current?.MainWindow;
                if (window == null)
                {
                    var primary = System.Windows.Forms.Screen.PrimaryScreen;
                    return primary == null ? Size.Empty : new Size(primary.WorkingArea.Width, primary.WorkingArea.Height);
                }

                return GetScreenResolution(window.GetCenterPoint()).WorkArea;
            }
        }
    }
}
