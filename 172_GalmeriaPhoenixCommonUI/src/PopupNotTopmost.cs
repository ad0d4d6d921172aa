using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A popup that stays with its application window instead of floating over every window: when it opens, its
    /// window is moved out of the topmost band.
    /// </summary>
    public class PopupNotTopmost : Popup
    {
        private static readonly IntPtr HwndNoTopmost = new IntPtr(-2);
        private const uint SwpNoSize = 0x0001;
        private const uint SwpNoMove = 0x0002;
        private const uint SwpNoActivate = 0x0010;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            if (Child != null && PresentationSource.FromVisual(Child) is HwndSource source && source.Handle != IntPtr.Zero)
            {
                SetWindowPos(source.Handle, HwndNoTopmost, 0, 0, 0, 0, SwpNoMove | SwpNoSize | SwpNoActivate);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
    }
}
