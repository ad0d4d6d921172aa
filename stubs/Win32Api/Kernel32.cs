// Stand-in for the Windows host's kernel32 device files and setupapi enumeration over the virtual device bus.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Win32Api
{
    public static class Kernel32
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_SHARING_VIOLATION = 32;

        /// <summary>
        /// Opens a plugged device: the handle is one end of a packet socket whose other end is the
        /// device, so reads and writes keep report boundaries. Share mode 0 is exclusive.
        /// </summary>
        public static IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flags, IntPtr templateFile)
        {
            VirtualDevice device = DeviceBus.Find(fileName ?? "");
            if (device == null)
            {
                Marshal.SetLastPInvokeError(ERROR_FILE_NOT_FOUND);
                return INVALID_HANDLE_VALUE;
            }
            IntPtr handle = device.Open();
            if (handle == IntPtr.Zero)
            {
                Marshal.SetLastPInvokeError(ERROR_SHARING_VIOLATION);
                return INVALID_HANDLE_VALUE;
            }
            device.handles.Clear();
            device.handles.Add(handle);
            Hid.EnsureProvider();
            return handle;
        }
    }

    public static class DeviceIo
    {
        public const int ERROR_INVALID_FUNCTION = 1;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Sends a control code with its input to the device behind the handle and copies its
        /// answer into output.
        /// </summary>
        public static bool DeviceIoControl(IntPtr handle, uint controlCode, byte[] input, byte[] output, out int bytesReturned)
        {
            bytesReturned = 0;
            VirtualDevice device = DeviceBus.FindByHandle(handle);
            byte[] answer = device?.OnIoControl(controlCode, input ?? new byte[0]);
            if (answer == null)
            {
                Marshal.SetLastPInvokeError(ERROR_INVALID_FUNCTION);
                return false;
            }
            if (output == null || answer.Length > output.Length)
            {
                Marshal.SetLastPInvokeError(ERROR_INSUFFICIENT_BUFFER);
                return false;
            }
            Array.Copy(answer, output, answer.Length);
            bytesReturned = answer.Length;
            return true;
        }
    }

    public static class SetupApi
    {
        /// <summary>Device paths of the present devices of an interface class.</summary>
        public static string[] GetDevicePaths(Guid interfaceClass) =>
            DeviceBus.Devices(interfaceClass).Select(d => d.DevicePath).ToArray();

        /// <summary>The location information property of a device (SPDRP_LOCATION_INFORMATION).</summary>
        public static string GetLocationInformation(string devicePath) => DeviceBus.Find(devicePath)?.Location;
    }

    public static unsafe class Hid
    {
        [DllImport("hid.dll")]
        private static extern void Win32Api_SetCapsProvider(delegate* unmanaged<IntPtr, ushort*, ushort*, ushort*, int> provider);

        private static bool registered;

        internal static void EnsureProvider()
        {
            if (!registered)
            {
                registered = true;
                Win32Api_SetCapsProvider(&Caps);
            }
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
