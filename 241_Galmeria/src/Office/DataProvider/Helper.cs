/*
 * These are conversion helpers for the data provider: XML serialization to a bare element,
 * conversions between bytes, hex text, Base64 and ASCII, and ISO 8601 date parsing. ParseHex and
 * ConvertToHex are the two ends that the other hex methods are built on.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    internal static class Helper
    {
        /// <summary>
        /// The object as a bare XML element, without declaration and namespaces.
        /// </summary>
        public static string Serialize<T>(T item)
        {
            var sb = new StringBuilder();
            // The writer must be disposed before the builder is read, because disposing flushes
            // its buffered output into the builder.
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                var emptyNamespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from writing
                // its xsi and xsd namespace declarations onto the root element.
                emptyNamespaces.Add(string.Empty, string.Empty);
                new XmlSerializer(typeof(T)).Serialize(writer, item, emptyNamespaces);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Two upper-case hex digits per byte.
        /// </summary>
        public static string ConvertToHex(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // Each byte always becomes exactly two characters, with a leading zero kept: byte
                // 10 becomes "0A" and byte 255 becomes "FF".
                sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        public static string AsciiStringToHexString(string text)
        {
            // ASCII encoding turns every character outside the ASCII range into '?', so such text
            // does not come back unchanged through HexStringToAsciiString.
            return ConvertToHex(Encoding.ASCII.GetBytes(text));
        }

        public static string HexStringToAsciiString(string hex)
        {
            return Encoding.ASCII.GetString(ParseHex(hex));
        }

        public static string HexToBase64(string hex)
        {
            // A null input is treated as empty and gives an empty Base64 string. An odd length or
            // a non-hex digit still throws from ParseHex.
            return Convert.ToBase64String(ParseHex(hex ?? string.Empty));
        }

        public static string Base64ToHex(string base64)
        {
            // A null input gives an empty hex string. Text that is not valid Base64 throws
            // FormatException from Convert.FromBase64String.
            return ConvertToHex(Convert.FromBase64String(base64 ?? string.Empty));
        }

        /// <summary>
        /// Reads an ISO 8601 date and time (e.g. 2024-05-01T13:45:00); false when the text is none.
        /// </summary>
        public static bool TryParseFromIso8601DateTime(string text, out DateTime dateTime)
        {
            // RoundtripKind keeps the zone information. A trailing Z gives a Utc value, an offset
            // is converted to local time, and text with neither gives an Unspecified value.
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime);
        }

        public static string BytesToAsciiString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        public static byte[] EncodeStringToByteArray(string text, Encoder encoder)
        {
            char[] chars = text.ToCharArray();
            // Both the count and the conversion are made with flush set to true, so any state the
            // encoder holds is written out and the array size matches the bytes produced.
            var bytes = new byte[encoder.GetByteCount(chars, 0, chars.Length, true)];
            encoder.GetBytes(chars, 0, chars.Length, bytes, 0, true);
            return bytes;
        }

        /// <summary>
        /// Two hex digits per byte; an odd length or a non-hex digit throws FormatException.
        /// </summary>
        public static byte[] ParseHex(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException("hex");
            if (hex.Length % 2 != 0)
                throw new FormatException("Hex string has an odd length.");

            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each pair of digits is read as one byte, upper or lower case alike: "0a" and
                // "0A" both give 10.
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }
    }
}
