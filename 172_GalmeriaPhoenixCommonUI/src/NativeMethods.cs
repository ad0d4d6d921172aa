using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The native functions the popup window actions call.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>The native id of the calling thread.</summary>
        internal static IntPtr GetCurrentThreadId() => (IntPtr)GetCurrentThreadIdNative();

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        private static extern uint GetCurrentThreadIdNative();

        /// <summary>Whether the window is maximized (PositionOnRightOfMainWindowBehavior leaves a maximized window in place).</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsZoomed(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string className, string windowName);

        /// <summary>The window active on the thread of that native id; zero when it has none.</summary>
        internal static IntPtr GetActiveWindowOfThread(IntPtr threadId)
        {
            var info = new GuiThreadInfo { Size = Marshal.SizeOf<GuiThreadInfo>() };
            return GetGUIThreadInfo((uint)threadId, ref info) ? info.ActiveWindow : IntPtr.Zero;
        }

        /// <summary>The visible top-level windows that <paramref name="owner"/> owns.</summary>
        internal static List<IntPtr> OwnedWindows(IntPtr owner)
        {
            var owned = new List<IntPtr>();
            EnumWindows((handle, _) =>
            {
                if (GetWindow(handle, GW_OWNER) == owner && IsWindowVisible(handle))
                {
                    owned.Add(handle);
                }

                return true;
            }, IntPtr.Zero);
            return owned;
        }

        /// <summary>Brings the window to the front and keeps it above the windows that are not topmost.</summary>
        internal static void KeepOnTop(IntPtr handle)
        {
            SetWindowPos(handle, new IntPtr(-1), 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
            SetForegroundWindow(handle);
        }

        private const uint GW_OWNER = 4;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;

        private delegate bool EnumWindowsProc(IntPtr handle, IntPtr parameter);

        [StructLayout(LayoutKind.Sequential)]
        private struct GuiThreadInfo
        {
            public int Size;
            public uint Flags;
            public IntPtr ActiveWindow;
            public IntPtr FocusWindow;
            public IntPtr CaptureWindow;
            public IntPtr MenuOwnerWindow;
            public IntPtr MoveSizeWindow;
            public IntPtr CaretWindow;
            public int CaretLeft;
            public int CaretTop;
            public int CaretRight;
            public int CaretBottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetGUIThreadInfo(uint threadId, ref GuiThreadInfo info);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr parameter);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr handle, uint command);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWindowVisible(IntPtr handle);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPos(IntPtr handle, IntPtr insertAfter, int x, int y, int width, int height, uint flags);
    }

    internal partial class NewUIThreadPopupWindowAction
    {
        private static partial class NativeMethods
        {
            /// <summary>Makes <paramref name="ownerHandle"/> the owner of a window shown on another thread.</summary>
            public static void SetOwnerWindowMultithread(IntPtr handle, IntPtr ownerHandle) =>
                SetWindowLong(handle, WindowIndex.GWL_HWNDPARENT, ownerHandle.ToInt32());
        }
    }
}
