// Stand-in for the Windows host's device layer: the native stand-ins of kernel32, setupapi, winusb and hid (native/*.c) reach the virtual device bus through these callbacks.
using System;
using System.Runtime.InteropServices;

namespace Win32Api
{
    /// <summary>
    /// Registers the bus with the native libraries that take the Windows libraries' place; until
    /// then (nothing plugged yet) they see no device.
    /// </summary>
    internal static unsafe class NativeHost
    {
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_INVALID_FUNCTION = 1;
        public const int ERROR_SHARING_VIOLATION = 32;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;

        [DllImport("kernel32.dll")]
        private static extern void Win32Api_SetKernel32Provider(delegate* unmanaged<char*, uint, IntPtr> open, delegate* unmanaged<IntPtr, int> close,
            delegate* unmanaged<IntPtr, uint, byte*, uint, byte*, uint, uint*, int> ioctl);

        [DllImport("setupapi.dll")]
        private static extern void Win32Api_SetSetupApiProvider(delegate* unmanaged<byte*, char*, int, byte*, char*, char*, int, int> device);

        [DllImport("winusb.dll")]
        private static extern void Win32Api_SetWinUsbProvider(delegate* unmanaged<IntPtr, ushort*, int> device);

        [DllImport("hid.dll")]
        private static extern void Win32Api_SetCapsProvider(delegate* unmanaged<IntPtr, ushort*, ushort*, ushort*, int> provider);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern void Win32Api_BroadcastDeviceChange(int eventType, byte[] guid, string path);

        internal static void Register()
        {
            Win32Api_SetKernel32Provider(&Open, &Close, &IoControl);
            Win32Api_SetSetupApiProvider(&Device);
            Win32Api_SetWinUsbProvider(&UsbDevice);
            Win32Api_SetCapsProvider(&Caps);
        }

        /// <summary>
        /// Opens a plugged device: the handle is one end of a packet socket whose other end is the
        /// device, so reads and writes keep report boundaries. A device is opened by one handle at a time.
        /// </summary>
        [UnmanagedCallersOnly]
        private static IntPtr Open(char* path, uint share)
        {
            VirtualDevice device = DeviceBus.Find(new string(path));
            if (device == null)
                return new IntPtr(-ERROR_FILE_NOT_FOUND);
            IntPtr handle = device.Open();
            if (handle == IntPtr.Zero)
                return new IntPtr(-ERROR_SHARING_VIOLATION);
            // The number is new to this open: a device that still lists it holds a handle closed since
            // (a device file closed by its stream, not by CloseHandle).
            foreach (VirtualDevice other in DeviceBus.Devices(null))
                lock (other.handles)
                    other.handles.Remove(handle);
            lock (device.handles)
            {
                device.handles.Clear();
                device.handles.Add(handle);
            }
            return handle;
        }

        [UnmanagedCallersOnly]
        private static int Close(IntPtr handle)
        {
            VirtualDevice device = DeviceBus.FindByHandle(handle);
            if (device != null)
                lock (device.handles)
                    device.handles.Remove(handle);
            // Like CloseHandle, this ends a read still pending on the handle (close alone does not wake it).
            LibC.shutdown((int)handle, 2);
            return LibC.close((int)handle) == 0 ? 1 : 0;
        }

        /// <summary>Sends a control code with its input to the device behind the handle and copies its answer into output.</summary>
        [UnmanagedCallersOnly]
        private static int IoControl(IntPtr handle, uint code, byte* input, uint inputSize, byte* output, uint outputSize, uint* returned)
        {
            VirtualDevice device = DeviceBus.FindByHandle(handle);
            byte[] answer = device?.OnIoControl(code, input == null ? new byte[0] : new ReadOnlySpan<byte>(input, (int)inputSize).ToArray());
            if (answer == null)
                return ERROR_INVALID_FUNCTION;
            if (output == null && answer.Length > 0 || answer.Length > outputSize)
                return ERROR_INSUFFICIENT_BUFFER;
            answer.CopyTo(new Span<byte>(output, answer.Length));
            *returned = (uint)answer.Length;
            return 0;
        }

        /// <summary>The index-th present device of an interface class (any when null) or with a path (any when null).</summary>
        [UnmanagedCallersOnly]
        private static int Device(byte* guid, char* path, int index, byte* guidOut, char* pathOut, char* locationOut, int cap)
        {
            VirtualDevice[] devices = guid == null ? DeviceBus.Devices(null) : DeviceBus.Devices(new Guid(new ReadOnlySpan<byte>(guid, 16)));
            if (path != null)
                devices = Array.FindAll(devices, d => string.Equals(d.DevicePath, new string(path), StringComparison.OrdinalIgnoreCase));
            if (index >= devices.Length)
                return 0;
            VirtualDevice device = devices[index];
            device.InterfaceClass.TryWriteBytes(new Span<byte>(guidOut, 16));
            Copy(device.DevicePath, pathOut, cap);
            Copy(device.Location ?? "", locationOut, cap);
            return 1;
        }

        private static void Copy(string text, char* target, int cap)
        {
            int n = Math.Min(text.Length, cap - 1);
            text.AsSpan(0, n).CopyTo(new Span<char>(target, n));
            target[n] = '\0';
        }

        [UnmanagedCallersOnly]
        private static int UsbDevice(IntPtr handle, ushort* packetSize)
        {
            VirtualDevice device = DeviceBus.FindByHandle(handle);
            if (device == null)
                return 0;
            *packetSize = device.InputReportByteLength;
            return 1;
        }

        [UnmanagedCallersOnly]
        private static int Caps(IntPtr handle, ushort* input, ushort* output, ushort* feature)
        {
            VirtualDevice device = DeviceBus.FindByHandle(handle);
            if (device == null || !device.IsOpen)
                return 0;
            *input = device.InputReportByteLength;
            *output = device.OutputReportByteLength;
            *feature = device.FeatureReportByteLength;
            return 1;
        }
    }
}
