/*
 * Hides a window's title-bar icon. It adds the dialog modal frame extended style, clears both
 * icons with WM_SETICON, and then asks Windows to recalculate the frame. The window must already
 * have a native handle, because WindowInteropHelper returns IntPtr.Zero before one exists, for
 * example before SourceInitialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Syrora.SoundStudio.UI.Infrastructure.Windows
{
    /// <summary>
    /// Removes the icon from a window's title bar (the window keeps its taskbar icon).
    /// </summary>
    internal static class WindowIconHelper
    {
        private const int GwlExStyle = -20;
        private const int WsExDlgModalFrame = 0x0001;
        private const int SwpNoSize = 0x0001;
        private const int SwpNoMove = 0x0002;
        private const int SwpNoZOrder = 0x0004;
        private const int SwpFrameChanged = 0x0020;
        private const int WmSetIcon = 0x0080;

        public static void RemoveIcon(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            var extendedStyle = GetWindowLong(handle, GwlExStyle);
            // The existing extended style bits are kept, and only the modal frame bit is added.
            SetWindowLong(handle, GwlExStyle, extendedStyle | WsExDlgModalFrame);
            // A wParam of 1 selects the big icon and 0 the small one, and a zero lParam removes
            // each icon.
            SendMessage(handle, WmSetIcon, new IntPtr(1), IntPtr.Zero);
            SendMessage(handle, WmSetIcon, IntPtr.Zero, IntPtr.Zero);
            // No move, no size and no z-order change leave the window where it is, while the
            // frame-changed flag makes the new style take effect.
            SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, SwpNoMove | SwpNoSize | SwpNoZOrder | SwpFrameChanged);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, int flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);
    }
}
