/*
 * NearlinkRx pairs a received packet with its SNR, and ExtNearlinkRx adds carrier and noise levels
 * around one. No value here is computed from the others.
 */
namespace Galmeria.Cosmos
{
    public class NearlinkRx
    {
        public NearlinkRx(NearlinkPacket packet, double snr)
        {
            Packet = packet;
            SNR = snr;
        }

        public NearlinkPacket Packet   { get; set; }
        public   double SNR            { get; set; }
    }

    public class ExtNearlinkRx
    {
        public NearlinkRx       RxMessage;
        public double           CarrierLevel;
        public double           NoiseLevel;
    }
}
