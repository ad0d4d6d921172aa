/*
 * Reports the main window's monitor resolution in device pixels, the DPI scale of that window, and
 * the resolution divided by that scale. Each answer is computed fresh from
 * Application.Current.MainWindow. A missing window yields null for the resolutions and 1 for the
 * scale. Logging is optional, and every log call is skipped when none was injected.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IScreenResolutionProvider), IsSingleton = true)]
    public class ScreenResolutionProvider : IScreenResolutionProvider
    {
        private readonly Lazy<ILogging<ScreenResolutionProvider>> logging;

        public ILogging? Logging => logging?.Value;

        [ImportingConstructor]
        public ScreenResolutionProvider(
            [Instance(IsOptional = true)] Lazy<ILogging<ScreenResolutionProvider>> logging = null)
        {
            this.logging = logging;
        }

        public (int Horizontal, int Vertical)? GetScreenResolution()
        {
            Logging?.Info("Getting screen resolution");
            var window = System.Windows.Application.Current.MainWindow;

            if (window == null)
            {
                Logging?.Info("Current screen resolution: undefined");
                return null;
            }

            var userCurrentScreenResolution = MonitorHelper.GetScreenResolution(window.GetCenterPoint()).Item1;

            if (userCurrentScreenResolution.IsEmpty)
            {
                Logging?.Info("Current screen resolution: undefined");
                return null;
            }

            // Casting truncates any fractional part toward zero.
            var width = (int)userCurrentScreenResolution.Width;
            var height = (int)userCurrentScreenResolution.Height;
            Logging?.Info($"Current screen resolution: {width} x {height}");

            return (width, height);
        }

        public (int Horizontal, int Vertical)? GetEffectiveScreenResolution()
        {
            var screenResolution = GetScreenResolution();
            if (screenResolution == null) return null;

            var scaleFactor = GetScreenScale();
            // Example: 3840 x 2160 at scale 1.5 gives 2560 x 1440; 1366 at scale 1.25 gives
            // 1092.8, truncated to 1092.
            var width = screenResolution.Value.Horizontal / scaleFactor;
            var height = screenResolution.Value.Vertical / scaleFactor;

            return ((int)width, (int)height);
        }

        public double GetScreenScale()
        {
            Logging?.Info("Getting screen scale");

            var window = System.Windows.Application.Current.MainWindow;

            if (window == null)
            {
                Logging?.Info("Could not get MainWindow, so returning default screen scale: 1");
                return 1;
            }

            var source = PresentationSource.FromVisual(window);
            // M11 is the horizontal count of device pixels per device-independent unit, 1.0 at 96
            // DPI; the source is null when the window is not yet connected to a presentation
            // source.
            var screenScale = source?.CompositionTarget?.TransformToDevice.M11;

            if (screenScale == null)
            {
                Logging?.Info("Could not get screen scale, so returning default value: 1");
                return 1.0;
            }

            Logging?.Info($"Current screen scale: {screenScale}");

            return screenScale.Value;
        }
    }
}
