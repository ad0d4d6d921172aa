/*
 * Reads and writes fixed-width fields on the bit reader and writer, so each serialized value has a
 * known size. A version takes four bytes, with 255 marking a missing component and all four set to
 * 255 meaning no version. A bool takes one bit and a Guid 128 bits. A UTF-8 string takes a
 * one-byte length prefix followed by a zero-padded block of exactly maxByteSize bytes. Each Read
 * method consumes exactly the bits its Write counterpart produced, so calls must be paired in the
 * same order.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Extensions
{
    internal static class BitReaderWriterExtensions
    {
        internal const int BitSizeOfAByte = sizeof(byte) * 8; // 8 bits
        internal const int BitSizeOfVersion = sizeof(uint) * 8; // 32 bits
        internal const int BitSizeOfGuid = 128; // 16*8

        internal static Version ReadVersion(this IBitReader reader)
        {
            ArgumentNullException.ThrowIfNull(reader, nameof(reader));

            var major = (byte)reader.ReadBitsAsLong(BitSizeOfAByte); // 8 bits
            var minor = (byte)reader.ReadBitsAsLong(BitSizeOfAByte); // 8 bits
            var build = (byte)reader.ReadBitsAsLong(BitSizeOfAByte); // 8 bits
            var revision = (byte)reader.ReadBitsAsLong(BitSizeOfAByte); // 8 bits

            // The AND of the four bytes reaches 255 only when every byte is 255, so only the
            // all-ones pattern written for a null version reads back as null.
            var isAVersion = (major & minor & build & revision) < byte.MaxValue;
            var hasRev = revision < byte.MaxValue;
            var hasBuild = build < byte.MaxValue;
            if (!isAVersion) { return null; }

            // A 255 in revision or build marks that component as absent, e.g. bytes 1, 2, 255, 255
            // give Version 1.2, and 1, 2, 3, 255 give 1.2.3.
            return
                hasRev ? new Version(major, minor, build, revision) :
                hasBuild ? new Version(major, minor, build) :
                new Version(major, minor);
        }

        public static void WriteVersion(this IBitWriter writer, Version version)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));

            if (version == null)
            {
                // A null version is written as four 255 bytes, which ReadVersion maps back to
                // null.
                writer.WriteBits(byte.MaxValue, BitSizeOfAByte);
                writer.WriteBits(byte.MaxValue, BitSizeOfAByte);
                writer.WriteBits(byte.MaxValue, BitSizeOfAByte);
                writer.WriteBits(byte.MaxValue, BitSizeOfAByte);
                return;
            }

            // Each component is capped at 254 because 255 is reserved as the absent marker.
            if (version.Major > (byte.MaxValue - 1) || version.Minor > (byte.MaxValue - 1))
            {
                var msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Version.Major and Version.Minor are outside expected range (0-254). Version is: {0}", version);
                throw new ArgumentOutOfRangeException(msg);
            }
            if (version.Build > (byte.MaxValue - 1))
            {
                var msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Version.Build is outside expected range (0-254). Version is: {0}", version);
                throw new ArgumentOutOfRangeException(msg);
            }
            if (version.Revision > (byte.MaxValue - 1))
            {
                var msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Version.Revision is outside expected range (0-254). Version is: {0}", version);
                throw new ArgumentOutOfRangeException(msg);
            }

            writer.WriteBits(version.Major, BitSizeOfAByte); // 8 bits
            writer.WriteBits(version.Minor, BitSizeOfAByte); // 8 bits
            // An unspecified Build or Revision is -1 in Version, which passes the range checks
            // above and is stored as the 255 marker.
            writer.WriteBits(version.Build == -1 ? 255 : version.Build, BitSizeOfAByte); // 8 bits
            writer.WriteBits(version.Revision == -1 ? 255 : version.Revision, BitSizeOfAByte); // 8 bits
        }

        public static bool ReadBool(this IBitReader reader)
        {
            ArgumentNullException.ThrowIfNull(reader, nameof(reader));

            var value = reader.ReadBitsAsLong(1); // 1 bit
            return value != 0;
        }

        public static void WriteBool(this IBitWriter writer, bool value)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));

            long intValue = value ? 1 : 0;
            writer.WriteBits(intValue, 1); // 1 bit
        }

        public static Guid ReadGuid(this IBitReader reader)
        {
            ArgumentNullException.ThrowIfNull(reader, nameof(reader));

            // Guid's byte-array constructor uses the same 16-byte layout that ToByteArray
            // produces, so a written Guid reads back unchanged.
            var guidValue = reader.ReadBitsAsBytes(BitSizeOfGuid).ToArray(); // 128 bits
            return new Guid(guidValue);
        }
        public static void WriteGuid(this IBitWriter writer, Guid value)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));

            var guidValue = value.ToByteArray();
            writer.WriteBits(guidValue, BitSizeOfGuid); // 128 bits
        }

        public static string ReadUtf8String(this IBitReader reader, int maxByteSize)
        {
            // The whole maxByteSize block is always read, keeping the reader aligned with the
            // padded writer, and then only the prefixed number of bytes is decoded.
            var byteSize = (int)reader.ReadBitsAsLong(BitSizeOfAByte);
            var bytes = reader.ReadBitsAsBytes(BitSizeOfAByte * maxByteSize).Take(byteSize).ToArray();
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        public static void WriteUtf8String(this IBitWriter writer, string value, int maxByteSize)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(value);
            // The limit counts encoded bytes, not characters, so multi-byte characters use more of
            // it; the one-byte prefix also caps useful lengths at 255.
            if (bytes.Length > maxByteSize)
            {
                throw new ArgumentOutOfRangeException(nameof(value), FormattableString.Invariant($"UTF8 encoding of \"{value}\" exceeds maximum bytesize of {maxByteSize}"));
            }

            writer.WriteBits(bytes.Length, BitSizeOfAByte);
            var remainingBytesSize = maxByteSize - bytes.Length;
            // Zero padding makes the field always take 8 prefix bits plus 8 × maxByteSize bits,
            // e.g. "abc" with maxByteSize 5 writes length 3, then the bytes of abc and two zero
            // bytes.
            var buffer = bytes.Concat(Enumerable.Repeat<byte>(0, remainingBytesSize)).ToArray();
            writer.WriteBits(buffer, BitSizeOfAByte * maxByteSize);
        }
    }
}
