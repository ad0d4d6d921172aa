using System;
using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// h11l: the native functions the popup window actions call.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>The native id of the calling thread.</summary>
        internal static IntPtr GetCurrentThreadId() => (IntPtr)GetCurrentThreadIdNative();

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        private static extern uint GetCurrentThreadIdNative();

        /// <summary>h12x: whether the window is maximized (PositionOnRightOfMainWindowBehavior leaves a maximized window in place).</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsZoomed(IntPtr hWnd);
    }

    internal partial class NewUIThreadPopupWindowAction
    {
        private static partial class NativeMethods
        {
            /// <summary>h11l: makes <paramref name="ownerHandle"/> the owner of a window shown on another thread.</summary>
            public static void SetOwnerWindowMultithread(IntPtr handle, IntPtr ownerHandle) =>
                SetWindowLong(handle, WindowIndex.GWL_HWNDPARENT, ownerHandle.ToInt32());
        }
    }
}
