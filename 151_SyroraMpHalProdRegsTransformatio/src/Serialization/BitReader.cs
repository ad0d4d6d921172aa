using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    /// <summary>
    /// Turns runs of bits from a container into bytes and little-endian numbers.
    /// </summary>
    internal class BitReader : IBitReader
    {
        private readonly IBitContainer bitContainer;

        /// <summary>
        /// Initializes a bit reader that can read from a bit container.
        /// </summary>
        /// <param name="bitContainer">The underlying bit container.</param>
        internal BitReader(IBitContainer bitContainer)
        {
            this.bitContainer = bitContainer;
            // The field is assigned before the check, but the check still throws on null before
            // the reader can be used.
            ArgumentNullException.ThrowIfNull(bitContainer, nameof(bitContainer));
        }

        /// <summary>
        /// Reads a number of bits from the underlying bit container.
        /// </summary>
        /// <param name="bitSize">The number of bits to read.</param>
        /// <returns>The bits as a long.</returns>
        public long ReadBitsAsLong(int bitSize)
        {
            var bytes = this.ReadBitsAsBytes(bitSize).ToArray();
            // Bits are padded to eight bytes so that BitConverter always receives a full Int64;
            // for example, 16 bits become 2 bytes followed by six zero bytes.
            var paddedBytes = new byte[8];
            bytes.CopyTo(paddedBytes, 0);
            // BitConverter uses machine byte order, and writing uses the same call, so data
            // round-trips on the same endianness.
            return BitConverter.ToInt64(paddedBytes, 0);
        }

        /// <summary>
        /// Reads a number of bits from the underlying bit container and converts it to bytes.
        /// </summary>
        /// <param name="bitSize">The number of bits to read.</param>
        /// <returns>The bits as bytes.</returns>
        public IEnumerable<byte> ReadBitsAsBytes(int bitSize)
        {
            var bits = this.bitContainer.Read(bitSize);
            var bytes = bits.ToByteArray();
            return bytes;
        }
    }
}
