using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    /// <summary>
    /// Holds bits in a list with a single cursor shared by reads and writes; bits are kept in the
    /// order ToBits yields them for each byte.
    /// </summary>
    internal class BitContainer : IBitContainer
    {
        private readonly List<bool> bitList;
        private int currentPosition;

        /// <summary>
        /// Creates an empty BitContainer.
        /// </summary>
        internal BitContainer() : this(Enumerable.Empty<bool>())
        {
        }

        /// <summary>
        /// Creates a readable BitContainer with the given bytes.
        /// </summary>
        /// <param name="bytes">The bytes that should be readable in the container.</param>
        internal BitContainer(IEnumerable<byte> bytes)
        {
            ArgumentNullException.ThrowIfNull(bytes, nameof(bytes));

            // Each byte expands to its bits, so n bytes give 8n bits, with the cursor at the start
            // for reading.
            this.bitList = bytes.SelectMany(b => b.ToBits()).ToList();
            this.currentPosition = 0;
        }

        /// <summary>
        /// Creates a readable BitContainer with the given bits.
        /// </summary>
        /// <param name="bits">The bits that should be readable in the container.</param>
        internal BitContainer(IEnumerable<bool> bits)
        {
            ArgumentNullException.ThrowIfNull(bits, nameof(bits));

            this.bitList = new List<bool>(bits);
            this.currentPosition = 0;
        }

        /// <summary>
        /// Writes a number of bits to the container.
        /// </summary>
        /// <param name="bits">The bits to write.</param>
        /// <param name="count">The amount of bits.</param>
        public void Write(IEnumerable<bool> bits, int count)
        {
            // Only as many bits as the source holds are appended, but the cursor still moves by
            // the full count, so a short source leaves the cursor past the end.
            this.bitList.AddRange(bits.Take(count));
            this.currentPosition += count;
        }

        /// <summary>
        /// Reads an amount of bits from the container.
        /// </summary>
        /// <param name="count">The amount of bits to read.</param>
        /// <returns>The read bits.</returns>
        public IEnumerable<bool> Read(int count)
        {
            var position = this.currentPosition;

            // The cursor moves before any bit is checked or enumerated, and the Iterator
            // constructor below then throws on an overrun with the cursor already advanced.
            this.currentPosition += count;

            // The returned view reads the live list lazily; bits written later can be seen if it
            // is enumerated afterwards.
            return new Iterator(this.bitList, position, count);
        }

        /// <summary>
        /// Gets the amount of bits in the container.
        /// </summary>
        public int Count => this.bitList.Count;

        /// <summary>
        /// Gets the enumerator for iterating over all of the container content.
        /// </summary>
        /// <returns>An enumerator for the container content.</returns>
        public IEnumerator<bool> GetEnumerator()
        {
            return this.bitList.GetEnumerator();
        }

        /// <inheritdoc />
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private class Iterator : IEnumerable<bool>
        {
            private readonly List<bool> bits;
            private readonly int position;
            private readonly int count;

            /// <summary>
            /// Defines a sub enumerator for the bit container.
            /// </summary>
            /// <param name="bits">The underlying bits.</param>
            /// <param name="position">The starting position.</param>
            /// <param name="count">The amount of bits to enumerate.</param>
            internal Iterator(List<bool> bits, int position, int count)
            {
                // Count must be between zero and the list length; position plus count must also
                // stay within the list.
                if (count < 0 || count > bits.Count)
                    throw new ArgumentOutOfRangeException(nameof(count));

                if (position + count > bits.Count)
                    throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The sum of position ({0}) and count ({1}) exceeds the length of the bit list ({2}).", position, count, bits.Count));

                this.bits = bits;
                this.position = position;
                this.count = count;
            }

            /// <inheritdoc />
            public IEnumerator<bool> GetEnumerator()
            {
                for (var i = this.position; i < this.position + this.count; i++)
                {
                    yield return this.bits[i];
                }
            }

            /// <inheritdoc />
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }
}
