using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    /// <summary>
    /// Writes values as the low bits of their BitConverter bytes, in ToBits order for each byte.
    /// </summary>
    internal class BitWriter : IBitWriter
    {
        private readonly IBitContainer bitContainer;

        /// <summary>
        /// Initializes a bit writer that can write a bits to a underlying bit container.
        /// </summary>
        /// <param name="bitContainer">The underlying bit container.</param>
        internal BitWriter(IBitContainer bitContainer)
        {
            this.bitContainer = bitContainer;
        }

        /// <summary>
        /// Write bytes as an amount of bits to the undelaring bit container.
        /// </summary>
        /// <param name="bytes">The bytes to write.</param>
        /// <param name="bitSize">The number of bits to write.</param>
        public void WriteBits(byte[] bytes, int bitSize)
        {
            // All bytes are expanded, but only the first bitSize bits are kept, which drops the
            // high bytes of a little-endian number.
            var bits = bytes.SelectMany(ByteExtensions.ToBits);

            this.bitContainer.Write(bits, bitSize);
        }

        /// <summary>
        /// Write a long as an amount of bits to the undelaring bit container.
        /// </summary>
        /// <param name="value">The value to write.</param>
        /// <param name="bitSize">The number of bits to write.</param>
        public void WriteBits(long value, int bitSize)
        {
            // A long gives 8 bytes; writing 16 bits keeps only the lowest two bytes, so larger
            // values are silently cut.
            var bytes = BitConverter.GetBytes(value);
            this.WriteBits(bytes, bitSize);
        }

        /// <summary>
        /// Writes all bits from a container to the underlying bit container.
        /// </summary>
        /// <param name="otherContainer">The bit container to be written into this one.</param>
        /// <param name="padToByteBoundary">If true the written bits will be padded to a byte boundary.</param>
        public void WriteContainer(IBitContainer otherContainer, bool padToByteBoundary)
        {
            ArgumentNullException.ThrowIfNull(otherContainer, nameof(otherContainer));

            var count = otherContainer.Count;

            this.bitContainer.Write(otherContainer, count);

            if (!padToByteBoundary)
            {
                return;
            }

            // Rounds up to a whole byte; for example, 13 bits have a remainder of 5, so 3 zero
            // bits are added to make 16.
            var remainder = count & 7;
            if (remainder == 0)
            {
                return;
            }

            var paddedBits = new bool[8 - remainder];

            this.bitContainer.Write(paddedBits, paddedBits.Length);
        }
    }
}
