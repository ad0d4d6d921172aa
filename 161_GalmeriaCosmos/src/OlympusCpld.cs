/*
 * Implements the CPLD flashing and readback primitives for the "Olympus" device by passing each
 * call to the protocol object from the injected OlympusDevice. Each override asks the device for
 * its protocol on every call, so the class keeps no state beyond the device reference. Every
 * return value and out parameter is passed back from the protocol unchanged.
 */
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Registered with MEF under the contract name "Olympus" as an ICpld, so composition can pick
    /// this implementation by that name.
    /// </summary>
    [Export("Olympus", typeof(ICpld))]
    public class OlympusCpld : Cpld
    {        
        /// <summary>
        /// Set once by the constructor and used by every primitive to reach the protocol.
        /// </summary>
        private OlympusDevice m_Device;

        /// <summary>
        /// MEF calls this constructor and supplies an exported OlympusDevice.
        /// </summary>
        [ImportingConstructor]
        public OlympusCpld([Import]OlympusDevice device)
        {
            m_Device = device;
        }

        /// <summary>
        /// Left empty because the device is real hardware and needs no action after a reconnect.
        /// </summary>
        public override void ReconnectNotification()
        {
            // No action needed as this is a real device
        }

        #region Flashing primitives
        protected override bool CpldWriteFlash(byte[] data, out byte status)
        {
            // The byte count is sent as a ushort alongside the array, so data should stay at 65535
            // bytes or fewer; a null array throws here.
            return m_Device.GetOlympusProtocol().CpldWriteFlashRaw((ushort)data.Length, data, out status);
        }

        protected override bool CpldFlashPreCommands(out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldFlashPreCommands(out status);
        }

        protected override bool CpldFlashPostCommands(out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldFlashPostCommands(out status);
        }

        protected override bool CpldOpen(out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldOpen(out status);
        }

        protected override bool CpldClose()
        {
            return m_Device.GetOlympusProtocol().CpldClose();
        }

        protected override bool CpldGetErrorCode(out byte errorcode)
        {
            // The base class's error-code request maps to the protocol's CpldGetErrorType call.
            return m_Device.GetOlympusProtocol().CpldGetErrorType(out errorcode);
        }

        protected override bool CpldFlashOpenForRead(out byte errorcode)
        {
            return m_Device.GetOlympusProtocol().CpldFlashOpenForRead(out errorcode);
        }

        protected override bool CpldFlashRead(uint offset, ushort length, out byte[] data, out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldFlashRead(offset, length, out data, out status);
        }

        protected override bool CpldFlashCloseAfterRead(out byte errorcode)
        {
            return m_Device.GetOlympusProtocol().CpldFlashCloseAfterRead(out errorcode);
        }

        protected override bool CpldIdentify(out byte[] data, out byte address, out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldIdentify(out data, out address, out status);
        }

        protected override bool CpldReadAttempts(out uint data)
        {
            // Maps to the protocol's CpldReadAttemptsNeeded call.
            return m_Device.GetOlympusProtocol().CpldReadAttemptsNeeded(out data);
        }

        protected override bool CpldFlashProgramDone(out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldFlashProgramDone(out status);
        }

        protected override bool CpldWriteUserCode(byte[] data, out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldWriteUserCode(data, out status);
        }

        protected override bool CpldReadUserCode(out byte[] data, out byte status)
        {
            return m_Device.GetOlympusProtocol().CpldReadUserCode(out data, out status);
        }
        #endregion
    }
}
