/*
 * Addresses V2 datagrams by a source and destination byte pair, keeps only traffic coming the
 * other way, and numbers outgoing commands.
 */
namespace Galmeria.Cosmos.UsbHid
{
    public class ProtocolV2Endpoint : ProtocolEndpoint
    {
        byte source;
        byte destination;
        byte id;
        DatagramV2.CompressionType compression;

        public ProtocolV2Endpoint(byte source, byte destination, INautilusTransport transport) :
            base(transport)
        {
            this.source = source;
            this.destination = destination;
            compression = DatagramV2.CompressionType.none; // assume no compression
        }
        public ProtocolV2Endpoint(byte source, byte destination, INautilusTransport transport, DatagramV2.CompressionType compression) :
            base(transport)
        {
            this.source = source;
            this.destination = destination;
            this.compression = compression;
        }
        protected override bool IsForMe(IDatagram datagram)
        {
            if (datagram is DatagramV2)
            {
                // Accepts the reverse direction only. An endpoint built with source 1 and
                // destination 5 takes datagrams whose Source is 5 and Destination is 1. Non-V2
                // datagrams are rejected.
                return ((DatagramV2)datagram).Destination == source && ((DatagramV2)datagram).Source == destination;
            }
            return false;
        }

        public override IDatagram CreateCmd()
        {
            DatagramV2 d = new DatagramV2(source, destination,
                id, 0,
                compression);
            // Ids run 0, 1, …, 255 and then wrap to 1, so 0 is used only by the first command.
            // NautilusProtocol registers outstanding commands by this byte.
            if (id < 255) id++;
            else id = 1;

            return d;
        }
        public override IDatagram CreateEmpty()
        {
            return new DatagramV2();
        }
        /// <summary>
        /// Uses the caller's id and leaves the command counter untouched; NautilusProtocol uses it
        /// to answer an event with that event's Id.
        /// </summary>
        public DatagramV2 Create(byte id, DatagramV2.DatagramType type)
        {
            return new DatagramV2(source, destination,
                id, type,
                compression);
        }
    }
}
