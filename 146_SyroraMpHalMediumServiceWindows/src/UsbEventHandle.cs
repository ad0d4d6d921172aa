/*
 * Listens for USB device arrival and removal on Windows and reports each one as a
 * UsbPresenceChangedEvent carrying a normalized device path. StartUsbListening launches one
 * long-running task. That task registers a uniquely named window class, creates a hidden window,
 * registers it for device-interface notifications filtered by devInterfaceUsbDeviceId, and pumps
 * messages until terminateUsbLiftcycle becomes 1. WindowProcedure reads each device-change payload
 * and raises the event from a thread-pool task. StopUsbListening and Dispose set the flag and wait
 * for the task under lockObject, and clear it so that a later start creates a fresh task.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows;

internal class UsbEventHandle : IUsbEventHandle
{
    private readonly object lockObject = new();
    /// <summary>
    /// The GUID suffix gives each instance its own class name, so two instances in one process do
    /// not collide in RegisterClassEx.
    /// </summary>
    private readonly string windowClassName = $"UsbEventHandler{Guid.NewGuid()}";
    private readonly string windowTitle = "Hidden USB Events Window";
    private nint windowHandle = IntPtr.Zero;
    private readonly Guid devInterfaceUsbDeviceId = new("A5DCBF10-6530-11D2-901F-00C04FB951ED");
    /// <summary>
    /// Held in a field so the delegate handed to native code stays reachable while Windows can
    /// still call it; a local could be collected by the garbage collector.
    /// </summary>
    private Win32Native.WndProc? wndProcDelegate = null;
    private Task detectionTask;
    /// <summary>
    /// 0 keeps the message loop running and 1 asks it to end; it is read and written only through
    /// Interlocked.
    /// </summary>
    private int terminateUsbLiftcycle;
    private readonly IWin32Native win32Native;

    public UsbEventHandle(IWin32Native win32Native)
    {
        this.win32Native = win32Native;
    }

    public void StartUsbListening()
    {
        // The task is not awaited. A call made while a task already exists returns that task and
        // starts nothing.
        _ = RunDetectionAsync();
    }

    public void StopUsbListening()
    {
        lock (lockObject)
        {
            // The flag is set first so the loop exits at its next check, which can take up to one
            // 500 ms sleep.
            _ = Interlocked.Exchange(ref terminateUsbLiftcycle, 1);
            try
            {
                // Waits at most 2000 ms; if the task is still running, the bool result is
                // discarded and the reference is cleared anyway. Task exceptions arrive wrapped in
                // AggregateException and are rethrown flattened.
                _ = (detectionTask?.Wait(millisecondsTimeout: 2000));
            }
            catch (AggregateException ex)
            {
                throw ex.Flatten();
            }
            finally
            {
                detectionTask = null!;
            }
        }
    }

    public event EventHandler<UsbPresenceChangedEventArgs>? UsbPresenceChangedEvent;

    private Task RunDetectionAsync()
    {
        lock (lockObject)
        {
            if (detectionTask == null)
            {
                // The flag is reset before starting, so a restart after StopUsbListening does not
                // exit immediately.
                _ = Interlocked.Exchange(ref terminateUsbLiftcycle, 0);
                // LongRunning gives the loop a dedicated thread. Windows delivers a window's
                // messages only to the thread that created it, so creation and pumping must both
                // happen here.
                detectionTask = Task.Factory.StartNew(SetupUsbEventLifeCycle, CancellationToken.None,
            TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }

            return detectionTask;
        }
    }

    private void SetupUsbEventLifeCycle()
    {
        // The atom is kept so the finally block can unregister the class.
        short classAtom = RegisterWindowClass();
        windowHandle = CreateInvisibleWindow(windowClassName);

        // Register for USB device changes
        try
        {
            var notificationHandle = RegisterNotification(windowHandle);

            // CompareExchange with equal values acts as an atomic read of the flag.
            while (Interlocked.CompareExchange(ref terminateUsbLiftcycle, 0, 0) == 0)
            {
                // PmRemove takes the message off the queue, and the zero window handle retrieves
                // messages for any window of this thread.
                if (win32Native.PeekMessage(out Win32Native.Win32Message message, IntPtr.Zero, 0, 0,
            Win32Native.PeekMessageFlags.PmRemove))
                {
                    _ = win32Native.TranslateMessage(ref message);
                    _ = win32Native.DispatchMessage(ref message);
                }
                else
                {
                    // while waiting between request may not be relevant. Now it at least allows process to be terminated when closing app.
                    Thread.Sleep(500);
                }
            }

            // Runs only when the loop exits normally; if something throws, the finally block still
            // destroys the window.
            win32Native.UnregisterDeviceNotification(notificationHandle);
        }
        finally
        {
            win32Native.DestroyWindow(windowHandle);
            // The short atom is masked to its low 16 bits before being passed as a pointer, so a
            // negative short becomes its unsigned value; for example, -16384 becomes 49152.
            win32Native.UnregisterClass(new IntPtr(classAtom & 0xffff), IntPtr.Zero);
            windowHandle = IntPtr.Zero;
        }
    }

    private short RegisterWindowClass()
    {
        // drag delegate to field var to ensure the garbage collector don't release it
        if (wndProcDelegate == null)
        {
            wndProcDelegate = WindowProcedure;
        }

        var wndclassex = new Win32Native.Wndclassex();
        // RegisterClassEx needs cbSize to equal the marshalled size of the struct.
        wndclassex.cbSize = (uint)Marshal.SizeOf(wndclassex);
        wndclassex.lpfnWndProc = wndProcDelegate;
        wndclassex.lpszClassName = windowClassName;
        var classAtom = win32Native.RegisterClassEx(ref wndclassex);
        if (classAtom == 0)
        {
            throw new InvalidOperationException("Failed to register window class for listening to device events");
        }

        return classAtom;
    }

    private nint CreateInvisibleWindow(string className)
    {
        // Parented to Win32Native.HwndMessage and never shown, so the style, position and 240x120
        // size only satisfy the call.
        var invisibleWindowHandle = win32Native.CreateWindowEx(Win32Native.WindowStylesEx.WsExClientedge, className,
    windowTitle, Win32Native.WindowStyles.WsTiledwindow, 0, 0, 240, 120, Win32Native.HwndMessage, IntPtr.Zero,
    IntPtr.Zero, IntPtr.Zero);
        if (invisibleWindowHandle == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to create window for listening to device events");
        }

        var changeFilter = new Win32Native.Changefilterstruct { cbSize = (uint)Marshal.SizeOf<Win32Native.Changefilterstruct>() };
        win32Native.ChangeWindowMessageFilterEx(invisibleWindowHandle, 0x4A /* WM_COPYDATA */,
    Win32Native.ChangeWindowMessageFilterExAction.Allow, ref changeFilter);
        return invisibleWindowHandle;
    }

    // Processes messages for our custom window
    private nint WindowProcedure(nint hWnd, uint msg, nint wParam, nint lParam)
    {
        // Default handling runs first for every message and its result is always returned; the
        // device-change branch below only adds side effects.
        nint returnCode = win32Native.DefWindowProc(hWnd, msg, wParam, lParam);

        if (msg == Win32Native.WmDevicechange)
        {
            string devicePath;
            // For device-change messages wParam carries the event type. Types other than arrival
            // and remove-complete fall through without action.
            int intType = wParam.ToInt32();
            switch (intType)
            {
                case Win32Native.DbtDeviceArrival:
                    if (RetrieveDeviceId(lParam, out devicePath, out _))
                    {
                        // Decoding and raising the event run on the thread pool, so a slow
                        // subscriber cannot stall the message loop; events that follow closely may
                        // therefore reach handlers in either order.
                        _ = Task.Run(() => DecodeDeviceId(devicePath, true)).ContinueWith((_) =>
                        {
                        }, TaskScheduler.Default);
                    }

                    break;
                case Win32Native.DbtDeviceremovecomplete:
                    if (RetrieveDeviceId(lParam, out devicePath, out _))
                    {
                        _ = Task.Run(() => DecodeDeviceId(devicePath, false)).ContinueWith((_) =>
                        {
                        }, TaskScheduler.Default);
                    }

                    break;
            }
        }

        return returnCode;
    }

    private bool RetrieveDeviceId(nint lParam, out string devicePath, out Guid deviceClassId)
    {
        // The common header is read first because lParam can point at a broadcast for another
        // device type with a different layout.
        var headerInfo =
    (Win32Native.DevBroadcastHdr)Marshal.PtrToStructure(lParam, typeof(Win32Native.DevBroadcastHdr))!;
        if (headerInfo.dbch_DeviceType == Win32Native.DbtDevtypDeviceinterface)
        {
            var deviceInterface =
        (Win32Native.DevBroadcastDeviceinterface)Marshal.PtrToStructure(lParam,
        typeof(Win32Native.DevBroadcastDeviceinterface))!;
            devicePath = deviceInterface.dbcc_name;
            deviceClassId = deviceInterface.dbcc_classguid;
            return true;
        }

        // A broadcast that is not a device interface yields false, a null path and an empty GUID,
        // and the caller skips the event.
        devicePath = null!;
        deviceClassId = Guid.Empty;
        return false;
    }

    private nint RegisterNotification(nint hWnd)
    {
        var deviceNotificationFilterDescriptor = new Win32Native.DevBroadcastDeviceinterface();
        int deviceNotificationFilterDescriptorSize =
    Marshal.SizeOf(deviceNotificationFilterDescriptor);
        deviceNotificationFilterDescriptor.dbcc_size = deviceNotificationFilterDescriptorSize;
        deviceNotificationFilterDescriptor.dbcc_devicetype = Win32Native.DbtDevtypDeviceinterface;
        deviceNotificationFilterDescriptor.dbcc_reserved = 0;
        // Limits notifications to device interfaces whose class is devInterfaceUsbDeviceId.
        deviceNotificationFilterDescriptor.dbcc_classguid = devInterfaceUsbDeviceId;
        deviceNotificationFilterDescriptor.dbcc_name = "";
        // RegisterDeviceNotification takes a pointer, so the filter is copied into unmanaged
        // memory.
        var pDevBroadcastDeviceinterface =
    Marshal.AllocHGlobal(deviceNotificationFilterDescriptorSize);
        Marshal.StructureToPtr(deviceNotificationFilterDescriptor, pDevBroadcastDeviceinterface, true);
        var deviceNotificationHandle = win32Native.RegisterDeviceNotification(hWnd, pDevBroadcastDeviceinterface,
    Win32Native.DeviceNotifyWindowHandle);
        if (deviceNotificationHandle == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to register for device interface notification events");
        }

        return deviceNotificationHandle;
    }

    private void DecodeDeviceId(string devicePath, bool inserted)
    {
        // Lowercases with the invariant culture, decomposes to FormD, drops non-spacing marks and
        // maps dotless ı to i. For example, 'É' becomes 'é', which decomposes to 'e' plus a
        // combining acute accent and ends as 'e'.
        string deviceId =
    string.Join("",
    devicePath.ToLower(CultureInfo.InvariantCulture).Normalize(NormalizationForm.FormD).Where(c =>
    CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).Replace("ı", "i");

        // Raised on a thread-pool thread, so handlers can run concurrently with each other.
        UsbPresenceChangedEvent?.Invoke(this, new UsbPresenceChangedEventArgs(deviceId, inserted));
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Repeats the stop-and-wait sequence of StopUsbListening. The class has no finalizer, so the
    /// disposing=false path does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            lock (lockObject)
            {
                _ = Interlocked.Exchange(ref terminateUsbLiftcycle, 1);
                try
                {
                    _ = (detectionTask?.Wait(millisecondsTimeout: 2000));
                }
                catch (AggregateException ex)
                {
                    throw ex.Flatten();
                }
                finally
                {
                    detectionTask = null!;
                }
            }
        }
    }
}
