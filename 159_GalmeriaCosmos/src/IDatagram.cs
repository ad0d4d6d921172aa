/*
 * Declares the datagram contract: encoded and decoded byte forms, appending of encoded data at an
 * offset, a completeness flag, a read size, and a factory delegate.
 */
namespace Galmeria.Cosmos
{
    public delegate IDatagram DatagramFactory();

    public interface IDatagram
    {

        bool IsComplete { get; }

        byte[] DecodedDatagram { get; set; }

        void AppendEncodedData(byte[] data, int offset);

        byte[] EncodedDatagram { get; set; }

        int ReadSize { get; }

        void Encode();
        bool Decode();
    }

}
