/*
 * Declares the user32 calls and native layouts for a message-only window that is registered for
 * device-interface notifications and has its messages pumped by polling. The expected sequence is:
 * register a window class whose WndProc handles WmDevicechange, create the window with HwndMessage
 * as parent, and register for notifications. Messages are then pumped with PeekMessage,
 * TranslateMessage and DispatchMessage. UnregisterDeviceNotification, DestroyWindow and
 * UnregisterClass undo those steps.
 */
using System;
using System.Runtime.InteropServices;

namespace Syrora.MpHal.MediumService.Windows
{
    /// <summary>
    /// user32 functions, structures and constants for a message-only window that receives the
    /// WM_DEVICECHANGE notifications of USB device interfaces.
    /// </summary>
    public static class Win32Native
    {
        /// <summary>
        /// Message id of WM_DEVICECHANGE; its wParam carries one of the two Dbt event codes below,
        /// and its lParam points to a DevBroadcastHdr.
        /// </summary>
        public const uint WmDevicechange = 0x0219;
        public const int DbtDeviceArrival = 0x8000;
        public const int DbtDeviceremovecomplete = 0x8004;
        /// <summary>
        /// Device type in dbch_DeviceType and dbcc_devicetype that marks a device-interface
        /// broadcast, the only kind whose payload matches DevBroadcastDeviceinterface.
        /// </summary>
        public const int DbtDevtypDeviceinterface = 0x00000005;
        /// <summary>
        /// Flag for RegisterDeviceNotification saying that the recipient handle is a window handle.
        /// </summary>
        public const uint DeviceNotifyWindowHandle = 0x00000000;

        /// <summary>Parent handle that makes a window message-only.</summary>
        public static readonly IntPtr HwndMessage = new IntPtr(-3);

        /// <summary>
        /// A delegate marshalled as the window procedure must stay referenced for as long as the
        /// class is registered, because the garbage collector does not track the native function
        /// pointer.
        /// </summary>
        public delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public static class PeekMessageFlags
        {
            /// <summary>
            /// PmRemove takes the message off the queue and PmNoremove leaves it there; PmNoyield
            /// can be combined with either.
            /// </summary>
            public const uint PmNoremove = 0x0000;
            public const uint PmRemove = 0x0001;
            public const uint PmNoyield = 0x0002;
        }

        /// <summary>
        /// Actions for ChangeWindowMessageFilterEx; Allow lets the given message through the
        /// window's message filter.
        /// </summary>
        public enum ChangeWindowMessageFilterExAction : uint
        {
            Reset = 0,
            Allow = 1,
            Disallow = 2
        }

        [Flags]
        public enum WindowStyles : uint
        {
            WsOverlapped = 0x00000000,
            WsCaption = 0x00C00000,
            WsSysmenu = 0x00080000,
            WsThickframe = 0x00040000,
            WsMinimizebox = 0x00020000,
            WsMaximizebox = 0x00010000,
            /// <summary>
            /// The standard overlapped-window combination of caption, system menu, sizing frame,
            /// and minimize and maximize boxes.
            /// </summary>
            WsTiledwindow = WsOverlapped | WsCaption | WsSysmenu | WsThickframe | WsMinimizebox | WsMaximizebox
        }

        [Flags]
        public enum WindowStylesEx : uint
        {
            WsExClientedge = 0x00000200
        }

        /// <summary>
        /// cbSize must be set to the struct's marshalled size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Changefilterstruct
        {
            public uint cbSize;
            public uint ExtStatus;
        }

        /// <summary>
        /// Layout of the native MSG structure, with the cursor point flattened into two ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Win32Message
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int ptX;
            public int ptY;
        }

        /// <summary>
        /// cbSize must be set to the marshalled size; the strings cross as UTF-16 because of
        /// CharSet.Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct Wndclassex
        {
            public uint cbSize;
            public uint style;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public WndProc lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
            public IntPtr hIconSm;
        }

        /// <summary>
        /// Common header of every device broadcast. Read it from lParam first and check
        /// dbch_DeviceType before reading the larger structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DevBroadcastHdr
        {
            public int dbch_size;
            public int dbch_DeviceType;
            public int dbch_reserved;
        }

        /// <summary>
        /// dbcc_name has variable length natively; here it is read as a fixed inline buffer of 255
        /// UTF-16 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DevBroadcastDeviceinterface
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PeekMessage(out Win32Message lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool TranslateMessage([In] ref Win32Message lpMsg);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr DispatchMessage([In] ref Win32Message lpmsg);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnregisterClass(IntPtr atom, IntPtr hInstance);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyWindow(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnregisterDeviceNotification(IntPtr handle);

        /// <summary>
        /// Returns the class atom, or 0 on failure with the error in Marshal.GetLastWin32Error;
        /// UnregisterClass takes that atom as its first argument.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern short RegisterClassEx([In] ref Wndclassex lpwcx);

        /// <summary>
        /// Passing HwndMessage as hWndParent makes the window message-only, so it is never shown
        /// but still receives messages.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateWindowEx(WindowStylesEx dwExStyle, string lpClassName, string lpWindowName, WindowStyles dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        /// <summary>
        /// With Allow, lets the given message reach this window from processes at a lower integrity
        /// level.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ChangeWindowMessageFilterEx(IntPtr hWnd, uint message, ChangeWindowMessageFilterExAction action, ref Changefilterstruct pChangeFilterStruct);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// notificationFilter must point to unmanaged memory holding a filled-in
        /// DevBroadcastDeviceinterface. The returned handle, 0 on failure, is what
        /// UnregisterDeviceNotification takes.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, uint flags);
    }
}
