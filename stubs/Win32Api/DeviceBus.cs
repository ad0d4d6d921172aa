// Stand-in for the Windows host's device layer: a virtual USB bus whose devices show up in setupapi enumeration, device-change notifications and kernel32 device files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Win32Api
{
    /// <summary>
    /// A device plugged into the virtual bus. A HID device gets output reports through
    /// OnOutputReport and answers with SendInputReport; reports keep their boundaries.
    /// </summary>
    public abstract class VirtualDevice
    {
        private int devSide = -1;
        private Thread reader;

        protected VirtualDevice(Guid interfaceClass, string devicePath, string location)
        {
            InterfaceClass = interfaceClass;
            DevicePath = devicePath.ToLowerInvariant();
            Location = location;
        }

        public Guid InterfaceClass { get; }
        public string DevicePath { get; }
        public string Location { get; }
        public virtual ushort InputReportByteLength => 64;
        public virtual ushort OutputReportByteLength => 64;
        public virtual ushort FeatureReportByteLength => 0;
        public bool IsOpen => devSide >= 0;

        /// <summary>Called for every output report (or block) the host writes to the device file.</summary>
        protected abstract void OnOutputReport(byte[] report);

        /// <summary>
        /// Answers a DeviceIoControl request on the device file; null means the device does not
        /// support the control code.
        /// </summary>
        protected internal virtual byte[] OnIoControl(uint controlCode, byte[] input) => null;

        /// <summary>Queues an input report for the host's next read of the device file.</summary>
        protected void SendInputReport(byte[] report)
        {
            int fd = devSide;
            if (fd < 0)
                return;
            byte[] r = report;
            if (r.Length < InputReportByteLength)
                Array.Resize(ref r, InputReportByteLength);
            LibC.write(fd, r, (IntPtr)r.Length);
        }

        internal IntPtr Open()
        {
            int[] sv = new int[2];
            // Checked and taken under one lock: of two opens at the same time only one gets the device.
            lock (handles)
            {
                if (devSide >= 0 || LibC.socketpair(1 /* AF_UNIX */, 5 /* SOCK_SEQPACKET */, 0, sv) != 0)
                    return IntPtr.Zero;
                devSide = sv[1];
            }
            int fd = sv[1];
            reader = new Thread(() =>
            {
                byte[] buffer = new byte[Math.Max(OutputReportByteLength, (ushort)4096)];
                while (true)
                {
                    long n = (long)LibC.read(fd, buffer, (IntPtr)buffer.Length);
                    if (n <= 0)
                        break;
                    try
                    {
                        OnOutputReport(buffer.Take((int)n).ToArray());
                    }
                    catch
                    {
                    }
                }
                // The host closed its end or the device was unplugged: this end is closed here, by the
                // thread that reads it, so no read meets its number handed on to another socket.
                Interlocked.CompareExchange(ref devSide, -1, fd);
                LibC.close(fd);
            }) { IsBackground = true, Name = "VirtualDevice " + DevicePath };
            reader.Start();
            return new IntPtr(sv[0]);
        }

        internal void Close()
        {
            int fd = Interlocked.Exchange(ref devSide, -1);
            if (fd >= 0)
                LibC.shutdown(fd, 2);
        }

        internal bool Owns(IntPtr handle)
        {
            lock (handles)
                return handles.Contains(handle);
        }

        internal readonly List<IntPtr> handles = new List<IntPtr>();
    }

    /// <summary>
    /// The virtual bus: plugging a device raises DBT_DEVICEARRIVAL, unplugging raises
    /// DBT_DEVICEREMOVECOMPLETE and breaks any open device file.
    /// </summary>
    public static class DeviceBus
    {
        private static readonly List<VirtualDevice> devices = new List<VirtualDevice>();

        static DeviceBus()
        {
            NativeHost.Register();
        }

        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public static void Plug(VirtualDevice device)
        {
            lock (devices)
                devices.Add(device);
            NativeHost.Win32Api_BroadcastDeviceChange(DBT_DEVICEARRIVAL, device.InterfaceClass.ToByteArray(), device.DevicePath);
        }

        public static void Unplug(VirtualDevice device)
        {
            lock (devices)
                devices.Remove(device);
            device.Close();
            NativeHost.Win32Api_BroadcastDeviceChange(DBT_DEVICEREMOVECOMPLETE, device.InterfaceClass.ToByteArray(), device.DevicePath);
        }

        internal static VirtualDevice Find(string devicePath)
        {
            lock (devices)
                return devices.FirstOrDefault(d => string.Equals(d.DevicePath, devicePath, StringComparison.OrdinalIgnoreCase));
        }

        internal static VirtualDevice FindByHandle(IntPtr handle)
        {
            lock (devices)
                return devices.FirstOrDefault(d => d.Owns(handle));
        }

        internal static VirtualDevice[] Devices(Guid? interfaceClass)
        {
            lock (devices)
                return devices.Where(d => interfaceClass == null || d.InterfaceClass == interfaceClass).ToArray();
        }
    }

    internal static class LibC
    {
        [DllImport("libc", SetLastError = true)]
        internal static extern int socketpair(int domain, int type, int protocol, int[] sv);

        [DllImport("libc", SetLastError = true)]
        internal static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        internal static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        internal static extern int shutdown(int fd, int how);

        [DllImport("libc", SetLastError = true)]
        internal static extern int close(int fd);
    }
}
