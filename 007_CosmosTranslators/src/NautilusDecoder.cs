/*
 * Accepts raw bytes and queues them for subclasses to decode. AddDatagramBytes optionally deframes
 * each chunk before appending it to the byte queue. The remaining virtual methods do nothing here.
 */
namespace CosmosTranslators
{
    public class NautilusDecoder
    {
        public IDeframer DataDeframer;
        /// <summary>
        /// Protected so that subclass state machines dequeue headers, payloads and CRC bytes
        /// directly from it.
        /// </summary>
        protected ByteQueue DatagramBuffer;

        public NautilusDecoder(int DatagramBufferSize)
        {
            DatagramBuffer =  new ByteQueue(DatagramBufferSize);
        }

        public virtual NautilusDatagram GetNextDatagram()
        {
            return null;
        }

        public virtual void AddDatagramBytes(byte[] DatagramBytes)
        {
            // With no deframer set, the bytes are queued exactly as received.
            if (DataDeframer != null)
            {
                DatagramBytes = DataDeframer.Deframe(DatagramBytes);
            }

            DatagramBuffer.EnqueueBytes(DatagramBytes);
        }

        public virtual void Reset()
        {
        }

        public virtual void DecodeDatagramBytes()
        {
        }

        public byte[] GetAvailableBytes()
        {
            return DatagramBuffer.GetAvailableBytes();
        }
    }
}
