using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Positions requesting popup to right of MainWindow
    /// This also means that MainWindow formes placed in a way so that enough space is available to dock to the right.
    /// 
    /// Additonaly allows to define:
    /// 1. GapWidth - if set the popup is displayed with so much gap between MainWindow and left end of popup
    /// </summary>
    public partial class PositionOnRightOfMainWindowBehavior : Behavior<PhoenixDialogBase>
    {
        #region Native interface methods
        private const int WmWindowPositionChanging = 70;

        #endregion

        #region GapWidth

        /// <summary>
        /// Define how much space (in pixel) is supposed to be between MainWindow and popup.
        /// Normally set to 0 
        /// </summary>
        public static readonly DependencyProperty GapWidthProperty = DependencyProperty.Register(nameof(GapWidth), typeof(int), typeof(PositionOnRightOfMainWindowBehavior), new PropertyMetadata(0, SetGapWidth));
        private static void SetGapWidth(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PositionOnRightOfMainWindowBehavior)d).GapWidth = (int) e.NewValue;
        }
        public int GapWidth
        {
            get => (int)GetValue(GapWidthProperty);
            set => SetValue(GapWidthProperty, value);
        }

        #endregion
        #region RightMargin

        /// <summary>
        /// Define how much space (in pixel) is supposed to be between right end of popup and next monitor.
        /// Normally set to 0 
        /// </summary>
        public static readonly DependencyProperty RightMarginProperty = DependencyProperty.Register(nameof(RightMargin), typeof(int), typeof(PositionOnRightOfMainWindowBehavior), new PropertyMetadata(0, SetRightMargin));
        private static void SetRightMargin(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PositionOnRightOfMainWindowBehavior)d).RightMargin = (int) e.NewValue;
        }
        public int RightMargin
        {
            get => (int)GetValue(RightMarginProperty);
            set => SetValue(RightMarginProperty, value);
        }

        #endregion

        public double DesiredWindowAspectRation { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject.IsLoaded)
            {
                AttachToWindowContentRender(); // This costly method may be too late in Loaded event
            }
            else
            {
                AssociatedObject.Loaded += OnDialogContentLoaded;
            }
        }

        private void OnDialogContentLoaded(object sender, RoutedEventArgs e)
        {
            // This costly method may be too late in Loaded event
            AttachToWindowContentRender();
        }

        // No part held it: the dialog is placed once its window has rendered (OnWindowContentRendered unsubscribes).
        private void AttachToWindowContentRender()
        {
            AssociatedObject.Loaded -= OnDialogContentLoaded;
            var window = Window.GetWindow(AssociatedObject);
            if (window != null)
            {
                window.ContentRendered += OnWindowContentRendered;
            }
        }

        private void OnWindowContentRendered(object sender, EventArgs e)
        {
            var window = (Window)sender;

            window.ContentRendered -= OnWindowContentRendered;

            // The dialog is sized to its current rendered size; these
            // values are in device-independent units until transformed below.
            var windowRenderSize = new Size(window.ActualWidth, window.ActualHeight);
            var windowRenderLocation = new Vector(window.Left, window.Top);

            var gapWidth = GapWidth;
            var rightMargin = RightMargin;
            // Invoke runs synchronously, so the locals captured here are updated before the dialog
            // is positioned after the call.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {                
                var mainWindow = System.Windows.Application.Current.MainWindow;                
                var presentationSource = PresentationSource.FromVisual(mainWindow);

                // Without a presentation source the main window has no device transform, so
                // nothing is moved and the dialog keeps its rendered size at its current location.
                if (presentationSource == null || presentationSource.CompositionTarget == null)
                    return;

                var transformFun = presentationSource.CompositionTarget;
                
                var mainWindowSize = mainWindow.RenderSize;
                var mainWindowLocation = new Vector(mainWindow.Left, mainWindow.Top);
                // Geometry is converted to device pixels because the screen work area from Windows
                // Forms is in physical pixels. For example, at 150% scaling a 400 unit wide dialog
                // becomes 600 pixels.
                var windowSize = (Size) transformFun.TransformToDevice.Transform((Vector)windowRenderSize);
                var windowLocation = transformFun.TransformToDevice.Transform(windowRenderLocation);
                
                mainWindowSize = (Size)transformFun.TransformToDevice.Transform((Vector)mainWindowSize);
                mainWindowLocation = transformFun.TransformToDevice.Transform(mainWindowLocation);

                var workArea = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(mainWindow).Handle).WorkingArea;

                // Un-maximizing must come first so the later checks work on a normal window pinned
                // to the work area's top-left corner.
                DeMaximizeMainWindow(mainWindow, ref mainWindowLocation, mainWindowSize, workArea); 
                MoveMainWindowIfOffMonitor(ref mainWindowLocation, mainWindowSize, workArea);

                // Only the right margin is scaled; the gap width is used as given, in both device
                // and device-independent terms.
                rightMargin = (int)transformFun.TransformToDevice.Transform(new Vector(rightMargin, 0)).X;

                SetMainWindowSizeAndPosition(ref mainWindowSize, ref mainWindowLocation, windowSize, workArea, gapWidth, rightMargin);                

                SetWindowOnRightSideOfMainWindow(ref windowLocation, mainWindowSize, mainWindowLocation, gapWidth);

                // Results are converted back because Window.Left, Top, Width and Height are in
                // device-independent units.
                mainWindowLocation = transformFun.TransformFromDevice.Transform(mainWindowLocation);
                mainWindowSize = (Size)transformFun.TransformFromDevice.Transform((Vector)mainWindowSize);
                ApplySizeAndLocationToWindow(mainWindow, mainWindowLocation, mainWindowSize);

                windowRenderLocation = transformFun.TransformFromDevice.Transform(windowLocation);
                windowRenderSize = (Size) transformFun.TransformFromDevice.Transform((Vector)windowSize);
            });

            // The dialog is placed outside the Invoke so it uses the values written back inside
            // it.
            ApplySizeAndLocationToWindow(window, windowRenderLocation, windowRenderSize);            
        }

        private void ApplySizeAndLocationToWindow(Window window, Vector location, Size size)
        {
            window.Top = location.Y;
            window.Left = location.X;
            window.Width = size.Width;
            window.Height = size.Height;
        }

        private static void SetMainWindowSizeAndPosition(ref Size mainWindowSize, ref Vector mainWindowLocation, Size windowSize, System.Drawing.Rectangle workArea, int gapWidth, int rightMargin)
        {
            // Fits unchanged when main window, dialog, gap and margin end inside the work area.
            // Example: work area X=0, Width=1920, main at X=200, width 1200, dialog 500:
            // 200+1200+500=1900, so nothing changes.
            if (mainWindowLocation.X - workArea.X + mainWindowSize.Width + windowSize.Width + gapWidth + rightMargin > workArea.Width)
            {
                // Shrinking is needed only if the combined width exceeds the whole work area;
                // otherwise a shift left is enough. The shrunk width can become zero or negative
                // if the dialog alone is wider than the work area.
                if (mainWindowSize.Width + windowSize.Width + gapWidth + rightMargin > workArea.Width)
                {
                    // MainWindow need to shrink to fit
                    mainWindowSize.Width = workArea.Width - windowSize.Width - gapWidth - rightMargin;
                    mainWindowLocation.X = workArea.X;
                    return;
                }

                // MainWindow needs to shift left to fit.
                mainWindowLocation.X = workArea.X + workArea.Width - (mainWindowSize.Width + windowSize.Width + gapWidth + rightMargin);
            }
        }

        private static void DeMaximizeMainWindow(Window mainWindow, ref Vector mainWindowLocation, Size mainWindowSize, System.Drawing.Rectangle workArea)
        {
            if (mainWindow.WindowState != WindowState.Maximized) return;

            // The work area position and height are written to the by-value location, but
            // mainWindowSize is a by-value parameter, so the height and width set below do not
            // reach the caller.
            mainWindow.WindowState = WindowState.Normal;
            mainWindowLocation.X = workArea.X;
            mainWindowLocation.Y = workArea.Y;
            mainWindowSize.Height = workArea.Height;
            mainWindowSize.Width = mainWindow.Width;
        }

        private static void MoveMainWindowIfOffMonitor(ref Vector mainWindowLocation, Size mainWindowSize, System.Drawing.Rectangle workArea)
        {
            // If window below bottom marring then shift up
            if (mainWindowLocation.Y + mainWindowSize.Height > workArea.Y + workArea.Height)
            {
                mainWindowLocation.Y = workArea.Y + workArea.Height - mainWindowSize.Height;
            }

            // If window above top marring then shift down
            if (mainWindowLocation.Y < workArea.Y)
            {
                mainWindowLocation.Y = workArea.Y;
            }
        }

        private static void SetWindowOnRightSideOfMainWindow(ref Vector windowLocation, Size mainWindowSize, Vector mainWindowLocation, int gapWidth)
        {
            // The dialog's left edge is the main window's right edge plus the gap; its top matches
            // the main window's top.
            windowLocation.X = gapWidth + mainWindowLocation.X + mainWindowSize.Width;
            windowLocation.Y = mainWindowLocation.Y;
        }

        private void HookToWindow()
        {
            
            var mainWindow = new WindowInteropHelper(VisualTreeUtilities.FindVisualParent<PhoenixWindow>(AssociatedObject));
            var source = System.Windows.Interop.HwndSource.FromHwnd(mainWindow.Handle);
            source?.AddHook(WndProcToDetectWindowMaximization);
        }

        private IntPtr WndProcToDetectWindowMaximization(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The message value compared here is read as WM_WINDOWPOSCHANGING; when the window is
            // zoomed the dialog stops sizing to content.
            if (msg == WmWindowPositionChanging && NativeMethods.IsZoomed(hwnd))
            {
                AssociatedObject.DialogSizeToContent = SizeToContent.Manual;
            }

            return IntPtr.Zero;
        }
    }
}
