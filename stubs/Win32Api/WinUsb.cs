// Stand-in for winusb.dll over the virtual device bus: a device file opened through Kernel32.CreateFile is one bulk IN and one bulk OUT pipe.
using System;
using System.Runtime.InteropServices;

namespace Win32Api
{
    public static class WinUsb
    {
        public const byte PipeOut = 0x01;
        public const byte PipeIn = 0x81;
        public const int UsbdPipeTypeBulk = 2;

        public static bool Initialize(IntPtr deviceHandle, out IntPtr interfaceHandle)
        {
            interfaceHandle = IntPtr.Zero;
            if (DeviceBus.FindByHandle(deviceHandle) == null)
            {
                Marshal.SetLastPInvokeError(6 /* ERROR_INVALID_HANDLE */);
                return false;
            }
            interfaceHandle = deviceHandle;
            return true;
        }

        public static bool Free(IntPtr interfaceHandle) => DeviceBus.FindByHandle(interfaceHandle) != null;

        /// <summary>Interface 0 of a device with one bulk IN and one bulk OUT endpoint.</summary>
        public static bool QueryInterfaceSettings(IntPtr interfaceHandle, byte alternateSetting, out byte numEndpoints, out byte interfaceClass)
        {
            numEndpoints = 0;
            interfaceClass = 0;
            if (DeviceBus.FindByHandle(interfaceHandle) == null || alternateSetting != 0)
                return false;
            numEndpoints = 2;
            interfaceClass = 0xFF;
            return true;
        }

        public static bool QueryPipe(IntPtr interfaceHandle, byte alternateSetting, byte pipeIndex, out int pipeType, out byte pipeId, out ushort maximumPacketSize)
        {
            pipeType = UsbdPipeTypeBulk;
            pipeId = pipeIndex == 0 ? PipeIn : PipeOut;
            VirtualDevice device = DeviceBus.FindByHandle(interfaceHandle);
            maximumPacketSize = device == null ? (ushort)0 : device.InputReportByteLength;
            return device != null && alternateSetting == 0 && pipeIndex < 2;
        }

        public static bool ReadPipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength, out uint lengthTransferred)
        {
            lengthTransferred = 0;
            if (pipeId != PipeIn)
                return false;
            long n = (long)LibC.read((int)interfaceHandle, buffer, (IntPtr)Math.Min(bufferLength, (uint)buffer.Length));
            if (n <= 0)
            {
                Marshal.SetLastPInvokeError(22 /* ERROR_BAD_COMMAND */);
                return false;
            }
            lengthTransferred = (uint)n;
            return true;
        }

        public static bool WritePipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength, out uint lengthTransferred)
        {
            lengthTransferred = 0;
            if (pipeId != PipeOut)
                return false;
            byte[] data = buffer;
            if (bufferLength < buffer.Length)
                data = buffer.AsSpan(0, (int)bufferLength).ToArray();
            long n = (long)LibC.write((int)interfaceHandle, data, (IntPtr)data.Length);
            if (n < 0)
                return false;
            lengthTransferred = (uint)n;
            return true;
        }
    }

    public static class Kernel32Handles
    {
        /// <summary>Closes a device file opened through Kernel32.CreateFile.</summary>
        public static bool CloseHandle(IntPtr handle)
        {
            VirtualDevice device = DeviceBus.FindByHandle(handle);
            device?.handles.Remove(handle);
            return LibC.close((int)handle) == 0;
        }
    }
}
