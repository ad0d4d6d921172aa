/*
 * Adapts the AuroraPif2 base class to an Olympus device. Each protected Pif2 override passes its
 * arguments to the matching method of the protocol object from the device's GetOlympusProtocol,
 * and returns that call's bool result and out values unchanged. The class keeps no state beyond
 * the device and a fixed reset port and pin. Reset drives that GPIO pin low, waits, then drives it
 * high.
 */
using System;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Olympus implementation of AuroraPif2.
    /// </summary>
    public class OlympusAuroraPif2 : AuroraPif2
    {
        /// <summary>
        /// Supplied by the constructor; every override and Reset reach the protocol through it.
        /// </summary>
        private OlympusDevice m_Device = null;

        /// <summary>
        /// Port and pin both start at 0xFF and are not reassigned in this class, so Reset always
        /// sends these values to the clear and set calls.
        /// </summary>
        private byte m_AuroraResetPort = 0xFF;
        private byte m_AuroraResetPin = 0xFF;

        /// <summary>
        /// Constructor with device.
        /// </summary>
        /// <param name="device">Target device</param>
        public OlympusAuroraPif2(OlympusDevice device)
        {
            m_Device = device;
        }


        #region Nautilus command overrides
        /// <summary>
        /// GetOlympusProtocol is called again on every forward, so this class keeps no protocol
        /// reference of its own.
        /// </summary>
        protected override bool Pif2ControlCommand(byte command, byte boot, out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2ControlCommand(
                command, boot, out status);
        }

        protected override bool Pif2GetTargetParams(out byte status, out ushort cyclicMemSize, out byte nSequences, out ushort scratchpadSize,
            out ushort txBufferSize, out ushort rxBufferSize)
        {
            return m_Device.GetOlympusProtocol().Pif2GetTargetParams(out status,
                out cyclicMemSize, out nSequences, out scratchpadSize,
                out txBufferSize, out rxBufferSize);
        }

        /// <summary>
        /// The file number goes out as given; type, size and address come back only through the
        /// protocol's out parameters.
        /// </summary>
        protected override bool Pif2GetFileInfo(UInt16 file, out byte status, out byte type,
            out ushort size, out UInt32 address)
        {
            return m_Device.GetOlympusProtocol().Pif2GetFileInfo(file, out status, out type, out size, out address);
        }

        protected override bool Pif2GetFileSystemInfo(
            out byte status,
            out byte version,
            out byte revision,
            out ushort files,
            out byte nvramSize,
            out byte pageSize)
        {
            return m_Device.GetOlympusProtocol().Pif2GetFileSystemInfo(out status, 
                out version, out revision, out files, out nvramSize, out pageSize);
        }

        protected override bool Pif2CheckFileCrc(UInt16 file, out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2CheckFileCrc(file, out status);
        }

        protected override bool Pif2GetId(out byte status, out byte[] data)
        {
            return m_Device.GetOlympusProtocol().Pif2GetId(out status, out data);
        }

        protected override bool Pif2GetStatus(out byte status, out byte pif2Status)
        {
            return m_Device.GetOlympusProtocol().Pif2GetStatus(out status, out pif2Status);
        }

        protected override bool Pif2ReadNvramRaw(
            UInt32 address,
            UInt16 length,
            out byte status,
            out byte[] data)
        {
            return m_Device.GetOlympusProtocol().Pif2ReadNvramRaw(address, length, out status, out data);
        }

        protected override bool Pif2WriteNvramRaw(
            UInt32 address,
            ushort length,
            byte[] data,
            out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2WriteNvramRaw(address, length, data, out status);
        }

        /// <summary>
        /// The RAM overrides map to protocol methods with a Data suffix, Pif2ReadRamData and
        /// Pif2WriteRamData, rather than to methods of the same name.
        /// </summary>
        protected override bool Pif2ReadRam(
            byte routeLength,
            byte[] route,
            ushort offset,
            ushort length,
            out byte status,
            out byte[] data)
        {
            return m_Device.GetOlympusProtocol().Pif2ReadRamData(routeLength, route, offset, length, out status, out data);
        }

        protected override bool Pif2WriteRam(
            byte routeLength,
            byte[] route,
            ushort offset,
            ushort length,
            byte[] data,
            out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2WriteRamData(routeLength, route, offset, length, data, out status);
        }

        protected override bool Pif2Open(out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2Open(out status);
        }

        /// <summary>
        /// Unlike the other commands, closing yields no status byte, only the bool result of the
        /// protocol call.
        /// </summary>
        protected override bool Pif2Close()
        {
            return m_Device.GetOlympusProtocol().Pif2Close();
        }

        protected override bool Pif2ClearOpQueue(out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2ClearOpQueue(out status);
        }

        protected override bool Pif2GetLastFwOpStatus(out byte status)
        {
            return m_Device.GetOlympusProtocol().Pif2GetLastFwOpStatus(out status);
        }

        /// <summary>
        /// Returns the constant 255 on every read, the largest value a byte can hold.
        /// </summary>
        protected override UInt16 MessageSize
        {
            get
            {
                return 255;
            }
        }

        #endregion

        /// <summary>
        /// Pulses the reset pin low, then high; ValidateNautilus checks each GPIO result against an
        /// expected status of 0 before the next step runs.
        /// </summary>
        public override void Reset()
        {
            // Reused for both GPIO calls; each call overwrites it through its out parameter.
            byte status = 0;
            // Pull AU1 low to reset Aurora
            bool nautilusStatus = m_Device.GetOlympusProtocol().NautilusGPIOClearOutputPin(
                m_AuroraResetPort, m_AuroraResetPin, out status);

            // Validate status
            ValidateNautilus(nautilusStatus, status, 0);            

            // Keeps the pin low for 10 ms before it is driven high again, blocking the calling
            // thread for that time.
            Thread.Sleep(10);

            // Pull AU1 high so not resetting Aurora
            nautilusStatus = m_Device.GetOlympusProtocol().NautilusGPIOSetOutputPin(
                m_AuroraResetPort, m_AuroraResetPin, out status);

            // Validate status
            ValidateNautilus(nautilusStatus, status, 0);            
        }
    }
}
