
/*
 * Adapts the AuroraPif2 base to this device. Each protected command override passes its arguments
 * and out values to the protocol unchanged, so the returned bool and status byte come straight
 * from the protocol. MessageSize gives the base a fixed value. Reset is the only method with its
 * own logic: it drives a GPIO pin through the protocol's Nautilus calls.
 */
namespace Galmeria.Cosmos
{
    public class EnlilAuroraPif2 : AuroraPif2
    {
        private EnlilDevice m_Device = null;
        private EnlilProtocol m_DeviceProtocol;

        /// <summary>
        /// Protocol and device are kept as given. After a reconnect, EnlilAurora builds a new
        /// instance instead of updating this one.
        /// </summary>
        public EnlilAuroraPif2(EnlilProtocol protocol, EnlilDevice device)
        {
            m_DeviceProtocol = protocol;
            m_Device = device;
        }

        #region Commands

        protected override bool Pif2ControlCommand(byte command, byte boot, out byte status)
        {
            return m_DeviceProtocol.Pif2ControlCommand(command, boot, out status);
        }

        protected override bool Pif2GetTargetParams(out byte status, out ushort cyclicMemSize, out byte nSequences, out ushort scratchpadSize, out ushort txBufferSize, out ushort rxBufferSize)
        {
            return m_DeviceProtocol.Pif2GetTargetParams(out status, out cyclicMemSize, out nSequences, out scratchpadSize, out txBufferSize, out rxBufferSize);
        }

        protected override bool Pif2GetFileInfo(ushort file, out byte status, out byte type, out ushort size, out uint address)
        {
            return m_DeviceProtocol.Pif2GetFileInfo(file, out status, out type, out size, out address);
        }

        protected override bool Pif2GetFileSystemInfo(out byte status, out byte version, out byte revision, out ushort files, out byte nvramSize, out byte pageSize)
        {
            return m_DeviceProtocol.Pif2GetFileSystemInfo(out status, out version, out revision, out files, out nvramSize, out pageSize);
        }

        protected override bool Pif2CheckFileCrc(ushort file, out byte status)
        {
            return m_DeviceProtocol.Pif2CheckFileCrc(file, out status);
        }

        protected override bool Pif2GetId(out byte status, out byte[] data)
        {
            return m_DeviceProtocol.Pif2GetId(out status, out data);
        }

        protected override bool Pif2GetStatus(out byte status, out byte pif2Status)
        {
            return m_DeviceProtocol.Pif2GetStatus(out status, out pif2Status);
        }

        protected override bool Pif2ReadNvramRaw(uint address, ushort length, out byte status, out byte[] data)
        {
            return m_DeviceProtocol.Pif2ReadNvramRaw(address, length, out status, out data);
        }

        /// <summary>
        /// Length and data are forwarded separately and not compared here, so the caller must keep
        /// them consistent.
        /// </summary>
        protected override bool Pif2WriteNvramRaw(uint address, ushort length, byte[] data, out byte status)
        {
            return m_DeviceProtocol.Pif2WriteNvramRaw(address, length, data, out status);
        }

        /// <summary>
        /// The base calls these Pif2ReadRam and Pif2WriteRam, while the protocol's methods end in
        /// RamData. The route and routeLength values pass through as they are, so keeping
        /// routeLength matched to route is up to the caller.
        /// </summary>
        protected override bool Pif2ReadRam(byte routeLength, byte[] route, ushort offset, ushort length, out byte status, out byte[] data)
        {
            return m_DeviceProtocol.Pif2ReadRamData(routeLength, route, offset, length, out status, out data);
        }

        protected override bool Pif2WriteRam(byte routeLength, byte[] route, ushort offset, ushort length, byte[] data, out byte status)
        {
            return m_DeviceProtocol.Pif2WriteRamData(routeLength, route, offset, length, data, out status);
        }

        protected override bool Pif2Open(out byte status)
        {
            return m_DeviceProtocol.Pif2Open(out status);
        }

        /// <summary>
        /// This is the only command without a status byte; its result is just the protocol's bool.
        /// </summary>
        protected override bool Pif2Close()
        {
            return m_DeviceProtocol.Pif2Close();
        }

        protected override bool Pif2ClearOpQueue(out byte status)
        {
            return m_DeviceProtocol.Pif2ClearOpQueue(out status);
        }

        protected override bool Pif2GetLastFwOpStatus(out byte status)
        {
            return m_DeviceProtocol.Pif2GetLastFwOpStatus(out status);
        }

        /// <summary>
        /// The base class reads this constant; it does not depend on the device or the protocol.
        /// </summary>
        protected override ushort MessageSize
        {
            get
            {
                return 255;
            }
        }

        #endregion

        #region Neptune Tools

        /// <summary>
        /// Clears the output pin chosen by the arguments 2 and 17, waits, then sets it again, so
        /// the pin ends set. Each step passes its bool and status to ValidateNautilus, expecting
        /// status 0, before the next step runs. If that call throws after the clear, the pin stays
        /// cleared.
        /// </summary>
        public override void Reset()
        {
            byte status;

            bool res = m_DeviceProtocol.NautilusGPIOClearOutputPin(2, 17, out status);
            ValidateNautilus(res, status, 0);

            // Blocks the calling thread. The sleep must sit between the clear and the set, or the
            // pulse would have no width.
            System.Threading.Thread.Sleep(10);     /* 10ms low pulse */

            res = m_DeviceProtocol.NautilusGPIOSetOutputPin(2, 17, out status);
            ValidateNautilus(res, status, 0);
        }

        #endregion
    }
}
