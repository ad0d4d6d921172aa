/*
 * Attached properties and Window extension methods for dragging windows and for sizing and placing
 * them inside a screen work area. MovesWindowOnDrag hooks a left-button handler that drags the
 * enclosing PhoenixWindow, or else the application's main window. The handler is stored in a
 * private attached property, so that turning the option off can remove the same delegate. The size
 * and placement helpers scale the work area by the horizontal factor of the window's
 * TransformFromDevice matrix, using 1 when the window has no presentation source, and write Width,
 * Height, Left and Top directly. CanBeDragged is only stored and read here.
 */
using System;
using System.Windows;
using System.Windows.Input;
// No part holds this namespace: using Phoenix.Application.CommonUI.Core.Enums;

namespace Galmeria.Phoenix.CommonUI
{
    public static class WindowExtensions
    {
        public static readonly DependencyProperty MovesWindowOnDragProperty =
            DependencyProperty.RegisterAttached("MovesWindowOnDrag", typeof(bool), typeof(WindowExtensions),
                new FrameworkPropertyMetadata(false, OnMovesWindowOnDragChanged));

        public static readonly DependencyProperty CanBeDraggedProperty =
            DependencyProperty.RegisterAttached("CanBeDragged", typeof(bool), typeof(WindowExtensions), new PropertyMetadata(false));

        /// <summary>
        /// Private, so that only this class can read back the stored delegate and remove it.
        /// </summary>
        private static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(MouseButtonEventHandler), typeof(WindowExtensions), new PropertyMetadata(null));

        public static void SetMovesWindowOnDrag(DependencyObject element, bool value)
        {
            element.SetValue(MovesWindowOnDragProperty, value);
        }

        public static bool GetMovesWindowOnDrag(DependencyObject element)
        {
            return (bool)element.GetValue(MovesWindowOnDragProperty);
        }

        private static void OnMovesWindowOnDragChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is not FrameworkElement uiElement)
                return;

            PhoenixWindow window = null;
            if ((bool)e.NewValue)
            {
                // Falls back to the application's main window when the element has no
                // PhoenixWindow ancestor; if there is still no window, setting the property does
                // nothing.
                window = VisualTreeUtilities.FindVisualParent<PhoenixWindow>(uiElement) ?? (PhoenixWindow)System.Windows.Application.Current.MainWindow;
                if (window == null)
                {
                    return;
                }

                MouseButtonEventHandler handler = (_sender, _eventArgs) =>
                {
                    // Dragging is skipped while the window is maximized.
                    if (window != null && window.WindowState != WindowState.Maximized)
                    {
                        window.DragMove();
                    }
                };
                uiElement.SetValue(DragHandlerProperty, handler);
                uiElement.MouseLeftButtonDown += handler;
            }
            else
            {
                if (uiElement.GetValue(DragHandlerProperty) is MouseButtonEventHandler handler)
                {
                    uiElement.MouseLeftButtonDown -= handler;
                    uiElement.ClearValue(DragHandlerProperty);
                }
            }
        }

        public static bool GetCanBeDragged(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanBeDraggedProperty);
        }

        public static void SetCanBeDragged(DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeDraggedProperty, value);
        }

        public static void ConstraintSize(this Window window, Rect workArea)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window), "Window argument cannot be null.");
            }

            if (workArea.IsEmpty)
            {
                throw new ArgumentNullException(nameof(workArea), "Work area argument cannot be null or empty.");
            }

            var presentationSource = PresentationSource.FromVisual(window);
            // M11 is the horizontal scale from device pixels to device-independent units; at 125%
            // scaling it is 0.8, so a 1920 x 1040 work area becomes 1536 x 832.
            var dpiScaling = presentationSource?.CompositionTarget?.TransformFromDevice.M11 ?? 1;

            var workareaWidth  = (int)Math.Floor(workArea.Width * dpiScaling);
            var workareaHeight = (int)Math.Floor(workArea.Height * dpiScaling);

            // Each size can only go down: Min keeps values already within the area, so a 2000-wide
            // window on a 1536-wide area becomes 1536, while a 1000-wide one stays as it is.
            window.MinWidth  = Math.Min(workareaWidth, window.MinWidth);
            window.MinHeight = Math.Min(workareaHeight, window.MinHeight);
            window.Width     = Math.Min(workareaWidth, window.Width);
            window.Height    = Math.Min(workareaHeight, window.Height);
        }

         public static void Center(this Window window, Rect workArea)
         {
             if (window == null)
             {
                 throw new ArgumentNullException(nameof(window), "Window argument cannot be null.");
             }

             if (workArea.IsEmpty)
             {
                 throw new ArgumentNullException(nameof(workArea), "Work area argument cannot be null or empty.");
             }

             var presentationSource = PresentationSource.FromVisual(window);
             var dpiScaling = presentationSource?.CompositionTarget?.TransformFromDevice.M11 ?? 1;
             // The window is centred once with the factor read before the move.
             CenterWindowBasedOnScaling(dpiScaling);

             // check if its a proper dpiScaling value
             var newScaling = presentationSource?.CompositionTarget?.TransformFromDevice.M11 ?? 1;
             // The factor is read again after the first placement; if it changed by more than 0.1,
             // say from 1.0 to 0.8, the window is centred again with the new factor.
             var newScalingDiff = Math.Abs(newScaling - dpiScaling);
             if (newScalingDiff > 0.1)
             {
                 CenterWindowBasedOnScaling(newScaling);
             }

             return;

             void CenterWindowBasedOnScaling(double dpiScaling)
             {
                 var workareaWidth = (int)Math.Floor(workArea.Width * dpiScaling);
                 var workareaHeight = (int)Math.Floor(workArea.Height * dpiScaling);

                 // With a work area at 0,0 of 1920 x 1040 and a factor of 0.8 (1536 x 832), an 800
                 // x 600 window gets Left (1536 - 800) / 2 = 368 and Top (832 - 600) / 2 = 116.
                 window.Left = ((workareaWidth - window.Width) / 2) + (workArea.Left * dpiScaling);
                 window.Top = ((workareaHeight - window.Height) / 2) + (workArea.Top * dpiScaling);
             }
         }

        /// <summary>
        /// Centres the window vertically and places it against the work area's vertical centre
        /// line: ending at the line for Left, starting at it otherwise. desiredSize replaces the
        /// window's own size, and the margins are added to whichever size is used.
        /// </summary>
        public static void CenterOnSreenSide(this Window window, Rect workArea, StrictSide side, Size? desiredSize = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window), "Window argument cannot be null.");
            }

            if (workArea.IsEmpty)
            {
                throw new ArgumentNullException(nameof(workArea), "Work area argument cannot be null or empty.");
            }

            double width;
            double height;
            if (desiredSize != null)
            {
                width  = desiredSize.Value.Width;
                height = desiredSize.Value.Height;
            }
            else
            {
                width  = window.Width;
                height = window.Height;
            }

#pragma warning disable CA1416
            width  += window.Margin.Left + window.Margin.Right;
            height += window.Margin.Top  + window.Margin.Bottom;
#pragma warning restore CA1416

            var presentationSource = PresentationSource.FromVisual(window);
            var dpiScaling = presentationSource?.CompositionTarget?.TransformFromDevice.M11 ?? 1;

            var workareaWidth  = (int)Math.Floor(workArea.Width  * dpiScaling);
            var workareaHeight = (int)Math.Floor(workArea.Height * dpiScaling);

            window.Top = (workareaHeight - height) / 2 + (workArea.Top * dpiScaling);

            var left = ((workArea.Left * dpiScaling) + (workareaWidth / 2));

            // Clamps keep the window inside the area. For a 1536-wide area at 0 and a width of
            // 900, Left gives 768 - 900 = -132, clamped to 0; the other side gives a right edge of
            // 1668, so left is shifted back by 132 to 636.
            if (side == StrictSide.Left)
            {
                left -= width;
                if (left < workArea.Left * dpiScaling)
                {
                    left = workArea.Left * dpiScaling;
                }
            }
            else
            {
                var r = left + width;
                if (r > workArea.Right * dpiScaling)
                {
                    left -= r - (workArea.Right * dpiScaling);
                }
            }
            window.Left = left;
        }

        public static Point GetCenterPoint(this Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window), "Window argument cannot be null.");
            }

            // Uses Width and Height, which are NaN while the window sizes itself, and the point is
            // then NaN too.
            double left   = window.Left + (window.Width  / 2);
            double top    = window.Top + (window.Height / 2);

            var center = new Point(left, top);

            return center;
        }
    }
}
