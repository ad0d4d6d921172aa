/*
 * Mutable description of one Nearlink packet, wrapped by NearlinkTx for sending and by NearlinkRx
 * for received data.
 */
namespace Galmeria.Cosmos
{
    public class NearlinkPacket
    {
        /// <summary>
        /// Defaults to a CRC32 DATA packet that expects no acknowledgement. Addresses and payload
        /// start null, and nothing here requires them to be set.
        /// </summary>
        public NearlinkPacket()
        {
            Crc = NearlinkCrc.CRC32;
            Protocol = NearlinkProtocol.DATA;
            ExpectAcknowledge = false;
            SrcAddress = null;
            DestAddress = null;
            Payload = null;
        }

        /// <summary>
        /// Stores every argument as given, with no null checks.
        /// </summary>
        public NearlinkPacket(NearlinkCrc crc, NearlinkProtocol protocol, bool expectAcknowledge, NLAddress srcAddress, NLAddress destAddress, byte[] payload)
        {
            Crc = crc;
            Protocol = protocol;
            ExpectAcknowledge = expectAcknowledge;
            SrcAddress = srcAddress;
            DestAddress = destAddress;
            Payload = payload;
        }

        public NearlinkCrc Crc { get; set; }
        public NearlinkProtocol Protocol { get; set; }
        public bool ExpectAcknowledge { get; set; }
        public NLAddress SrcAddress { get; set; }
        public NLAddress DestAddress { get; set; }
        public byte[] Payload { get; set; }
    }
}
