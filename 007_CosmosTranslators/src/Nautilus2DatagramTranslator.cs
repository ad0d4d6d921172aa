using System.Linq;
using System.Text;

namespace CosmosTranslators
{
    /// <summary>
    /// Connects raw received bytes to decoded text. Each Translate call drains every datagram
    /// completed so far.
    /// </summary>
    public class Nautilus2DatagramTranslator : ITranslator
    {
        public IDeframer Deframer;
        public NautilusProtocol Protocol;
        /// <summary>
        /// The capacity of 1024 also caps the payload length that the decoder accepts (see its size
        /// check).
        /// </summary>
        private Nautilus2Decoder Decoder = new Nautilus2Decoder(1024); // The decoder is private as this way the Decoder can only be changed by this translator (Cosmos rule) and not directly from outside.

        /// <summary>
        /// Deframer and Protocol stay null with this constructor, so Translate prints "No protocol"
        /// until they are assigned.
        /// </summary>
        public Nautilus2DatagramTranslator() { }                      // needed for Cosmos

        /// <param name="Deframer">Specifies which netowrk layer (deframer) to use.</param>
        /// <param name="NautilusProtocol">Specifies the Nautilus protocol that contains the datagram/message definitions.</param>
        public Nautilus2DatagramTranslator(IDeframer Deframer, NautilusProtocol NautilusProtocol)
        {
            // The deframer goes to the decoder and to the public Deframer field, which Reset uses.
            this.Deframer = Deframer;
            this.Decoder.DataDeframer = Deframer;
            this.Protocol = NautilusProtocol;
        }

        /// <summary>
        /// Bytes are only buffered here. Decoding happens on Translate.
        /// </summary>
        public bool Receive(byte[] Data)
        {
            Decoder.AddDatagramBytes(Data);

            return true;
        }

        public string Translate()
        {
            if (Decoder == null)
            {
                return "No Nautilus2Decoder specified.";
            }

            Decoder.DecodeDatagramBytes();


            // Format nicely the output string. 
            StringBuilder DecodedDatagramsString = new StringBuilder();


            Nautilus2Datagram Datagram = (Nautilus2Datagram)Decoder.GetNextDatagram();

            while (Datagram != null)
            {
                DecodedDatagramsString.Append(Datagram.ToString(Protocol) + "\n");
                Datagram = (Nautilus2Datagram)Decoder.GetNextDatagram();
            }

            return DecodedDatagramsString.ToString();
        }

        public void Reset()
        {
            Deframer.Reset();
            Decoder.Reset();
            // Only received state is cleared; the Protocol stays, so later datagrams still decode
            // against it.
        }
    }
}
