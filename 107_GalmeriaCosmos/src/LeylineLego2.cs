/*
 * Wraps the Lego2 commands of a LeylineProtocol behind the INearlinkLego2 interface. Each method
 * passes its arguments straight through to the protocol method of the same name. It reports
 * success only when that call returns true and the device's response status byte is 0x01.
 * LeylineNearlinkService creates the wrapper on its own protocol object, and the wrapper holds no
 * state besides that reference.
 */
using System;

namespace Galmeria.Cosmos
{
    public class LeylineLego2 : INearlinkLego2
    {
        /// <summary>
        /// The only state; every call forwards to this object.
        /// </summary>
        private LeylineProtocol m_DeviceProtocol;

        public LeylineLego2(LeylineProtocol protocol)
        {
            m_DeviceProtocol = protocol;
        }

        #region INearlinkLego2 Members

        public bool Lego2ReadRaw(byte[] DestAddress, UInt32 Address, byte Length, out byte ResponseLength, out byte[] Response)
        {
            byte responseStatus;
            // A true call with any status byte other than 0x01 counts as failure. ResponseLength
            // and Response keep whatever the protocol returned, so callers should ignore them when
            // false is returned.
            if (m_DeviceProtocol.Lego2ReadRaw(DestAddress, Address, Length, out ResponseLength, out Response, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2WriteRaw(byte[] DestAddress, UInt32 Address, byte Length, byte[] Data)
        {
            byte responseStatus;
            // Length is passed to the protocol as given, alongside Data; this wrapper compares
            // neither against the other.
            if (m_DeviceProtocol.Lego2WriteRaw(DestAddress, Address, Length, Data, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2ReadEEProm(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, out byte ResponseLength, out byte[] Response)
        {
            byte responseStatus;
            // Differs from Lego2ReadRaw only by the extra Segment argument passed to the protocol;
            // the 0x01 success rule and the out-parameter handling are the same.
            if (m_DeviceProtocol.Lego2ReadEEProm(DestAddress, Segment, Address, Length, out ResponseLength, out Response, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2WriteEEProm(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, byte[] Data)
        {
            byte responseStatus;
            if (m_DeviceProtocol.Lego2WriteEEProm(DestAddress, Segment, Address, Length, Data, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2ReadRam(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, out byte ResponseLength, out byte[] Response)
        {
            byte responseStatus;
            if (m_DeviceProtocol.Lego2ReadRam(DestAddress, Segment, Address, Length, out ResponseLength, out Response, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2WriteRam(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, byte[] Data)
        {
            byte responseStatus;
            // Same pattern as Lego2WriteEEProm, forwarding Segment, Address, Length and Data
            // unchanged to the RAM variant of the protocol call.
            if (m_DeviceProtocol.Lego2WriteRam(DestAddress, Segment, Address, Length, Data, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2WriteBoth(byte[] DestAddress, byte Segment, UInt32 Address, byte Length, byte[] Data)
        {
            byte responseStatus;
            // Issued as the single Lego2WriteBoth protocol call; neither of the other write
            // methods here is invoked.
            if (m_DeviceProtocol.Lego2WriteBoth(DestAddress, Segment, Address, Length, Data, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2Reset(byte[] DestAddress, byte Parameter)
        {
            byte responseStatus;
            // Parameter is passed to the device as given; the result follows the same
            // true-and-0x01 rule.
            if (m_DeviceProtocol.Lego2Reset(DestAddress, Parameter, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2OpenBackdoor(byte[] DestAddress)
        {
            byte responseStatus;
            // Takes only the destination address; success again needs status 0x01.
            if (m_DeviceProtocol.Lego2OpenBackdoor(DestAddress, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        public bool Lego2ReadStatus(byte[] DestAddress, out byte ResponseLength, out byte[] Response)
        {
            byte responseStatus;
            // Response and its length in ResponseLength are valid only when true is returned.
            if (m_DeviceProtocol.Lego2ReadStatus(DestAddress, out ResponseLength, out Response, out responseStatus)
                && responseStatus == 0x01)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
