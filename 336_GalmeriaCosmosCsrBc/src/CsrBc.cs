using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// A CSR BlueCore USB device opened through its device path: USB descriptors, control
    /// transfers, and the HCI command/event channel that BCCMD runs over.
    /// </summary>
    public class CsrBc
    {
        /// <summary>
        /// USB interface numbers that tell the BlueCore's firmware mode.
        /// </summary>
        public enum Feature : byte
        {
            APPLICATION_SPECIFIC_INTERFACE_CLASS = 0xFE,
            APPLICATION_SPECIFIC_INTERFACE_SUBCLASS = 0x01,
            BUG_REPORT_INTERFACE_PROTOCOL = 0x00,
        }

        public delegate bool DescriptorCallback(Win32Helper.USB_COMMON_DESCRIPTOR descriptor, IntPtr data);

        // Control codes of the BlueCore USB driver: CTL_CODE(FILE_DEVICE_UNKNOWN, 0x800 + n, METHOD_BUFFERED, FILE_ANY_ACCESS).
        public const uint IOCTL_CSRBC_GET_DEVICE_DESCRIPTOR = (0x22u << 16) | (0x800u << 2);
        public const uint IOCTL_CSRBC_GET_CONFIG_DESCRIPTOR = (0x22u << 16) | (0x801u << 2);
        public const uint IOCTL_CSRBC_SEND_HCI_COMMAND = (0x22u << 16) | (0x802u << 2);
        public const uint IOCTL_CSRBC_GET_HCI_EVENT = (0x22u << 16) | (0x803u << 2);
        public const uint IOCTL_CSRBC_CONTROL_TRANSFER = (0x22u << 16) | (0x804u << 2);
        public const uint IOCTL_CSRBC_RESET_DEVICE = (0x22u << 16) | (0x805u << 2);

        private readonly string devicePath;
        private readonly object sync = new object();
        private IntPtr handle = Win32Helper.InvalidHandleValue;

        public CsrBc(string devicePath)
        {
            this.devicePath = devicePath;
        }

        public bool IsClosed
        {
            get { lock (sync) return handle == Win32Helper.InvalidHandleValue; }
        }

        /// <summary>
        /// Opens the device, retrying until the timeout (in ms) runs out; throws IOException when
        /// it cannot be opened.
        /// </summary>
        public void Open(int timeout)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            lock (sync)
            {
                while (handle == Win32Helper.InvalidHandleValue)
                {
                    handle = Win32Helper.CreateFile(devicePath, Win32Helper.GENERIC_READ | Win32Helper.GENERIC_WRITE, 3, IntPtr.Zero,
                        Win32Helper.OPEN_EXISTING, 0, IntPtr.Zero);
                    if (handle != Win32Helper.InvalidHandleValue)
                        break;
                    if (DateTime.UtcNow >= deadline)
                        throw new IOException("Cannot open BlueCore device " + devicePath);
                    Thread.Sleep(100);
                }
            }
        }

        public void Close()
        {
            lock (sync)
            {
                if (handle != Win32Helper.InvalidHandleValue)
                {
                    Win32Helper.CloseHandle(handle);
                    handle = Win32Helper.InvalidHandleValue;
                }
            }
        }

        /// <summary>
        /// Sends a control code and returns the driver's answer; throws IOException on failure.
        /// </summary>
        public byte[] IoControl(uint code, byte[] input, int maxOutput)
        {
            IntPtr h;
            lock (sync)
                h = handle;
            if (h == Win32Helper.InvalidHandleValue)
                throw new IOException("BlueCore device is closed");
            byte[] output = new byte[maxOutput];
            if (!Win32Helper.DeviceIoControl(h, code, input, output, out int returned))
                throw new IOException("BlueCore request 0x" + code.ToString("X8") + " failed: " + Marshal.GetLastPInvokeError());
            Array.Resize(ref output, returned);
            return output;
        }

        public Win32Helper.USB_DEVICE_DESCRIPTOR GetDeviceDescriptor()
        {
            byte[] raw = IoControl(IOCTL_CSRBC_GET_DEVICE_DESCRIPTOR, null, 18);
            return FromBytes<Win32Helper.USB_DEVICE_DESCRIPTOR>(raw, 0);
        }

        /// <summary>
        /// Walks the configuration descriptor and calls back for each descriptor in it, with a
        /// pointer to its bytes; the walk stops when the callback returns false.
        /// </summary>
        public void GetConfigDescriptor(DescriptorCallback callback)
        {
            byte[] raw = IoControl(IOCTL_CSRBC_GET_CONFIG_DESCRIPTOR, null, 4096);
            GCHandle pinned = GCHandle.Alloc(raw, GCHandleType.Pinned);
            try
            {
                int offset = 0;
                while (offset + 2 <= raw.Length)
                {
                    int length = raw[offset];
                    if (length < 2 || offset + length > raw.Length)
                        throw new IOException("USB configuration descriptor is malformed.");
                    var common = new Win32Helper.USB_COMMON_DESCRIPTOR
                    {
                        bLength = raw[offset],
                        bDescriptorType = (Win32Helper.USB_DESCRIPTOR_TYPE)raw[offset + 1],
                    };
                    if (!callback(common, pinned.AddrOfPinnedObject() + offset))
                        break;
                    offset += length;
                }
            }
            finally
            {
                pinned.Free();
            }
        }

        /// <summary>
        /// A USB control transfer on endpoint 0: the 8-byte setup packet, then the data stage
        /// (data sent for host-to-device requests, up to wLength bytes read otherwise).
        /// </summary>
        public byte[] ControlTransfer(byte requestType, byte request, ushort value, ushort index, ushort length, byte[] data)
        {
            byte[] input = new byte[8 + (data?.Length ?? 0)];
            input[0] = requestType;
            input[1] = request;
            input[2] = (byte)value;
            input[3] = (byte)(value >> 8);
            input[4] = (byte)index;
            input[5] = (byte)(index >> 8);
            input[6] = (byte)length;
            input[7] = (byte)(length >> 8);
            data?.CopyTo(input, 8);
            return IoControl(IOCTL_CSRBC_CONTROL_TRANSFER, input, Math.Max((int)length, 1));
        }

        /// <summary>
        /// Sends an HCI command: opcode (little endian), parameter length, parameters.
        /// </summary>
        public void SendHciCommand(ushort opcode, byte[] parameters)
        {
            byte[] packet = new byte[3 + parameters.Length];
            packet[0] = (byte)opcode;
            packet[1] = (byte)(opcode >> 8);
            packet[2] = (byte)parameters.Length;
            parameters.CopyTo(packet, 3);
            IoControl(IOCTL_CSRBC_SEND_HCI_COMMAND, packet, 0);
        }

        /// <summary>
        /// Waits up to timeout ms for the next HCI event (event code, length, parameters); null
        /// when none arrived.
        /// </summary>
        public byte[] ReceiveHciEvent(int timeout)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (true)
            {
                byte[] evt = IoControl(IOCTL_CSRBC_GET_HCI_EVENT, null, 258);
                if (evt.Length > 0)
                    return evt;
                if (DateTime.UtcNow >= deadline)
                    return null;
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// USB port reset; the device re-enumerates.
        /// </summary>
        public void ResetDevice()
        {
            IoControl(IOCTL_CSRBC_RESET_DEVICE, null, 0);
        }

        internal static T FromBytes<T>(byte[] raw, int offset) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            if (raw.Length - offset < size)
                throw new IOException("USB descriptor is too short.");
            GCHandle pinned = GCHandle.Alloc(raw, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(pinned.AddrOfPinnedObject() + offset);
            }
            finally
            {
                pinned.Free();
            }
        }
    }
}
