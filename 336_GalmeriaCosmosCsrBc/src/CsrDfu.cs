/*
 * Turns the DFU operations into BlueCore requests. Class requests become control transfers whose
 * index is the interface number, the two descriptor lookups walk the configuration descriptor and
 * stop at the first match, and Reset uses the driver's USB port reset. The CsrBc passed in must
 * already be open, since each call goes through its IoControl, which throws IOException on a
 * closed device.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// USB DFU 1.1 class requests sent to a BlueCore through its control endpoint.
    /// </summary>
    public class CsrDfu : IUsbDfu
    {
        /// <summary>
        /// bmRequestType for the DFU class requests: GETSTATUS reads with 0xA1, and every other
        /// request here writes with 0x21.
        /// </summary>
        private const byte RequestTypeOut = 0x21; // host to device, class, interface
        private const byte RequestTypeIn = 0xA1;  // device to host, class, interface

        private readonly CsrBc csrbc;

        public CsrDfu(CsrBc csrbc)
        {
            this.csrbc = csrbc ?? throw new ArgumentNullException(nameof(csrbc));
        }

        public Win32Helper.USB_DEVICE_DESCRIPTOR GetDeviceDescriptor()
        {
            return csrbc.GetDeviceDescriptor();
        }

        public Win32Helper.USB_INTERFACE_DESCRIPTOR GetDFUInterfaceDescriptor()
        {
            Win32Helper.USB_INTERFACE_DESCRIPTOR? found = null;
            // Returning false from the callback stops the walk at the first interface whose class
            // and subclass are the DFU ones.
            csrbc.GetConfigDescriptor((desc, p) =>
            {
                if (desc.bDescriptorType != Win32Helper.USB_DESCRIPTOR_TYPE.USB_INTERFACE_DESCRIPTOR_TYPE)
                    return true;
                var id = Marshal.PtrToStructure<Win32Helper.USB_INTERFACE_DESCRIPTOR>(p);
                if (id.bInterfaceClass == UsbDfu.DFU_INTERFACE_CLASS && id.bInterfaceSubClass == UsbDfu.DFU_INTERFACE_SUB_CLASS)
                {
                    found = id;
                    return false;
                }
                return true;
            });
            if (found == null)
                throw new IOException("Device has no DFU interface.");
            return found.Value;
        }

        public UsbDfu.DFUFunctionalDescriptor GetDFUFunctionalDescriptor()
        {
            UsbDfu.DFUFunctionalDescriptor? found = null;
            csrbc.GetConfigDescriptor((desc, p) =>
            {
                // The functional descriptor is found by its descriptor type alone and read
                // straight from its bytes.
                if ((byte)desc.bDescriptorType != UsbDfu.DFU_FUNCTIONAL)
                    return true;
                found = Marshal.PtrToStructure<UsbDfu.DFUFunctionalDescriptor>(p);
                return false;
            });
            if (found == null)
                throw new IOException("Device has no DFU functional descriptor.");
            return found.Value;
        }

        public void Detach(byte interfaceNumber, ushort timeout)
        {
            // DFU_DETACH carries the detach timeout in wValue and has no data stage.
            csrbc.ControlTransfer(RequestTypeOut, UsbDfu.DFU_DETACH, timeout, interfaceNumber, 0, null);
        }

        public void Dnload(byte interfaceNumber, ushort blockNumber, byte[] data)
        {
            // wValue is the block number and wLength the data size; null data gives a zero-length
            // download.
            csrbc.ControlTransfer(RequestTypeOut, UsbDfu.DFU_DNLOAD, blockNumber, interfaceNumber, (ushort)(data?.Length ?? 0), data);
        }

        /// <summary>
        /// GETSTATUS answers six bytes: status, a 24-bit poll timeout, state, string index.
        /// </summary>
        public UsbDfu.DFUStatus GetStatus(byte interfaceNumber)
        {
            byte[] raw = csrbc.ControlTransfer(RequestTypeIn, UsbDfu.DFU_GETSTATUS, 0, interfaceNumber, 6, null);
            if (raw.Length < 6)
                throw new IOException("DFU_GETSTATUS answer is too short.");
            // The poll timeout is three little-endian bytes: 0x10, 0x27, 0x00 give 0x2710, which
            // is 10000.
            return new UsbDfu.DFUStatus
            {
                bStatus = (UsbDfu.DeviceStatus)raw[0],
                bwPollTimeout = (uint)(raw[1] | (raw[2] << 8) | (raw[3] << 16)),
                bState = (UsbDfu.DeviceState)raw[4],
                iString = raw[5],
            };
        }

        public void ClrStatus(byte interfaceNumber)
        {
            csrbc.ControlTransfer(RequestTypeOut, UsbDfu.DFU_CLRSTATUS, 0, interfaceNumber, 0, null);
        }

        public void Abort(byte interfaceNumber)
        {
            csrbc.ControlTransfer(RequestTypeOut, UsbDfu.DFU_ABORT, 0, interfaceNumber, 0, null);
        }

        public void Reset()
        {
            // A USB port reset through the driver, not a DFU class request.
            csrbc.ResetDevice();
        }
    }
}
