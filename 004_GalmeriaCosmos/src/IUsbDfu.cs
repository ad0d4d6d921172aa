namespace Galmeria.Cosmos
{
    /// <summary>
    /// The USB DFU 1.1 class requests of a device and the descriptors they need.
    /// </summary>
    public interface IUsbDfu
    {
        Win32Helper.USB_DEVICE_DESCRIPTOR GetDeviceDescriptor();

        /// <summary>
        /// The interface descriptor of the DFU interface (class 0xFE, subclass 1).
        /// </summary>
        Win32Helper.USB_INTERFACE_DESCRIPTOR GetDFUInterfaceDescriptor();

        UsbDfu.DFUFunctionalDescriptor GetDFUFunctionalDescriptor();

        void Detach(byte interfaceNumber, ushort timeout);

        void Dnload(byte interfaceNumber, ushort blockNumber, byte[] data);

        UsbDfu.DFUStatus GetStatus(byte interfaceNumber);

        void ClrStatus(byte interfaceNumber);

        void Abort(byte interfaceNumber);

        /// <summary>
        /// USB port reset of the device.
        /// </summary>
        void Reset();
    }
}
