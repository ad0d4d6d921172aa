/*
 * Pairs a packet to send with a transmit delay and a timeout.
 */
namespace Galmeria.Cosmos
{
    public class NearlinkTx
    {
        public NearlinkTx(NearlinkPacket packet, int txDelay, int timeout)
        {
            Packet = packet;
            TxDelay = txDelay;
            Timeout = timeout;
        }

        /// <summary>
        /// The one-argument form sets both TxDelay and Timeout to 0.
        /// </summary>
        public NearlinkTx(NearlinkPacket packet)
        {
            Packet = packet;
            TxDelay = 0;
            Timeout = 0;
        }

        public NearlinkPacket Packet { get; set; }
        public int TxDelay { get; set; }
        public int Timeout { get; set; }
    }
}
