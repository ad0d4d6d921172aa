namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    /// <summary>
    /// A business blob is raw bytes with no length of its own; the caller must store the byte
    /// length separately.
    /// </summary>
    internal class BusinessBlobSerializer : IBusinessBlobSerializer
    {
        /// <summary>
        /// Serializes a business blob into a bit writer.
        /// </summary>
        /// <param name="writer">The bit writer to write into.</param>
        /// <param name="businessBlob">The business blob to be serialized.</param>
        public void Serialize(IBitWriter writer, byte[] businessBlob)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));
            ArgumentNullException.ThrowIfNull(businessBlob, nameof(businessBlob));

            // Every byte of the blob is written in full, 8 bits each.
            writer.WriteBits(businessBlob, businessBlob.Length * 8);
        }

        /// <summary>
        /// Deserializes a business blob from a bit reader.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        /// <param name="byteLength">The number of bytes to read as business blob.</param>
        /// <returns>The deserialized business blob.</returns>
        public byte[] Deserialize(IBitReader reader, int byteLength)
        {
            ArgumentNullException.ThrowIfNull(reader, nameof(reader));

            try
            {
                // A length of zero returns an empty array without touching the reader.
                var businessBlob = byteLength == 0
                    ? Array.Empty<byte>()
                    : reader.ReadBitsAsBytes(byteLength * 8).ToArray();
                return businessBlob;
            }
            catch (Exception ex)
            {
                // Read failures, including reading past the end, are wrapped with the byte count
                // that was requested.
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to read {0} bytes from fitting data business blob", byteLength), ex);
            }
        }
    }
}
