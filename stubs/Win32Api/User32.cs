// Stand-in for the Windows host's user32 message windows: a message-only window per class, one message queue per thread, device-change notifications.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Win32Api
{
    public delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    public struct Msg
    {
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
    }

    public static class User32
    {
        public const uint WM_QUIT = 0x0012;
        public const uint WM_DEVICECHANGE = 0x0219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        private class Window
        {
            public IntPtr Handle;
            public string ClassName;
            public string Title;
            public WndProc Proc;
            public BlockingCollection<Msg> Queue;
        }

        private static readonly object sync = new object();
        private static readonly Dictionary<string, (short atom, WndProc proc)> classes = new Dictionary<string, (short, WndProc)>();
        private static readonly List<Window> windows = new List<Window>();
        private static readonly Dictionary<IntPtr, (IntPtr hwnd, Guid cls)> notifications = new Dictionary<IntPtr, (IntPtr, Guid)>();
        private static short nextAtom = 0xC000 - 0x10000;
        private static long nextHandle = 0x10000;

        [ThreadStatic]
        private static BlockingCollection<Msg> threadQueue;

        private static BlockingCollection<Msg> CurrentQueue => threadQueue ??= new BlockingCollection<Msg>();

        private static Window Find(IntPtr hWnd)
        {
            lock (sync)
                return windows.Find(w => w.Handle == hWnd);
        }

        public static short RegisterClassEx(string className, WndProc proc)
        {
            lock (sync)
            {
                if (className == null || proc == null || classes.ContainsKey(className))
                    return 0;
                short atom = nextAtom++;
                classes[className] = (atom, proc);
                return atom;
            }
        }

        public static bool UnregisterClass(IntPtr atomOrName)
        {
            lock (sync)
            {
                foreach (var c in classes)
                {
                    if ((c.Value.atom & 0xffff) == atomOrName.ToInt64())
                    {
                        classes.Remove(c.Key);
                        return true;
                    }
                }
                return false;
            }
        }

        public static IntPtr CreateWindowEx(string className, string title)
        {
            lock (sync)
            {
                if (!classes.TryGetValue(className, out var c))
                    return IntPtr.Zero;
                var w = new Window { Handle = new IntPtr(nextHandle++), ClassName = className, Title = title, Proc = c.proc, Queue = CurrentQueue };
                windows.Add(w);
                return w.Handle;
            }
        }

        public static bool DestroyWindow(IntPtr hWnd)
        {
            lock (sync)
            {
                foreach (var n in new List<IntPtr>(notifications.Keys))
                    if (notifications[n].hwnd == hWnd)
                        notifications.Remove(n);
                return windows.RemoveAll(w => w.Handle == hWnd) > 0;
            }
        }

        public static IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam) => IntPtr.Zero;

        public static int GetMessage(out Msg msg, IntPtr hWnd, uint filterMin, uint filterMax)
        {
            msg = CurrentQueue.Take();
            return msg.message == WM_QUIT ? 0 : 1;
        }

        public static bool TranslateMessage(ref Msg msg) => false;

        public static IntPtr DispatchMessage(ref Msg msg)
        {
            Window w = Find(msg.hwnd);
            return w == null ? IntPtr.Zero : w.Proc(msg.hwnd, msg.message, msg.wParam, msg.lParam);
        }

        public static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Window w = Find(hWnd);
            if (w == null)
                return false;
            w.Queue.Add(new Msg { hwnd = hWnd, message = msg, wParam = wParam, lParam = lParam });
            return true;
        }

        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Window w = Find(hWnd);
            return w == null ? IntPtr.Zero : w.Proc(hWnd, msg, wParam, lParam);
        }

        /// <summary>Walks the message-only windows in creation order, starting after childAfter.</summary>
        public static IntPtr FindWindowEx(IntPtr childAfter, string className, string title)
        {
            lock (sync)
            {
                int start = childAfter == IntPtr.Zero ? 0 : windows.FindIndex(w => w.Handle == childAfter) + 1;
                for (int i = start; i < windows.Count; i++)
                {
                    if ((className == null || windows[i].ClassName == className) && (title == null || windows[i].Title == title))
                        return windows[i].Handle;
                }
                return IntPtr.Zero;
            }
        }

        public static int GetClassName(IntPtr hWnd, StringBuilder name, int maxCount)
        {
            name.Clear();
            Window w = Find(hWnd);
            if (w == null)
                return 0;
            name.Append(w.ClassName.Length < maxCount ? w.ClassName : w.ClassName.Substring(0, maxCount - 1));
            return name.Length;
        }

        /// <summary>Reads the interface class from a DEV_BROADCAST_DEVICEINTERFACE filter (size, type, reserved, GUID).</summary>
        public static IntPtr RegisterDeviceNotification(IntPtr hWnd, IntPtr filter, int flags)
        {
            if (Find(hWnd) == null || Marshal.ReadInt32(filter, 4) != DBT_DEVTYP_DEVICEINTERFACE)
                return IntPtr.Zero;
            byte[] guid = new byte[16];
            Marshal.Copy(filter + 12, guid, 0, 16);
            lock (sync)
            {
                IntPtr h = new IntPtr(nextHandle++);
                notifications[h] = (hWnd, new Guid(guid));
                return h;
            }
        }

        public static bool UnregisterDeviceNotification(IntPtr handle)
        {
            lock (sync)
                return notifications.Remove(handle);
        }

        /// <summary>Sends WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE to every window registered for the class.</summary>
        internal static void BroadcastDeviceChange(int eventType, Guid interfaceClass, string devicePath)
        {
            List<IntPtr> targets = new List<IntPtr>();
            lock (sync)
            {
                foreach (var n in notifications.Values)
                    if (n.cls == interfaceClass)
                        targets.Add(n.hwnd);
            }
            byte[] name = Encoding.Unicode.GetBytes(devicePath + "\0");
            int size = 28 + Math.Max(name.Length, 512);
            foreach (IntPtr hwnd in targets)
            {
                IntPtr p = Marshal.AllocHGlobal(size);
                try
                {
                    Marshal.Copy(new byte[size], 0, p, size);
                    Marshal.WriteInt32(p, 0, 28 + name.Length);
                    Marshal.WriteInt32(p, 4, DBT_DEVTYP_DEVICEINTERFACE);
                    Marshal.Copy(interfaceClass.ToByteArray(), 0, p + 12, 16);
                    Marshal.Copy(name, 0, p + 28, name.Length);
                    SendMessage(hwnd, WM_DEVICECHANGE, new IntPtr(eventType), p);
                }
                finally
                {
                    Marshal.FreeHGlobal(p);
                }
            }
        }
    }
}
