/*
 * Parses an Auracast URI, a prefix followed by semicolon-separated key:value fields, into an
 * AuracastSource. ConvertToAuracastSource checks the prefix, splits the fields and validates the
 * required keys. It then feeds each known field into a UriAuracastSourceBuilder, decoding Base64,
 * hex or decimal text as the key requires. Every failure leaves as a UriConverterException: rule
 * violations carry their own UriError, and any other exception is wrapped as NotAnAuracastUri.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using System.Text;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri
{
    public sealed class UriConverter : IAuracastUriConverter
    {
        private IAuracastSourceParser parser;

        public UriConverter(IAuracastSourceParser parser)
        {
            this.parser = parser;
        }

        public AuracastSource ConvertToAuracastSource(string uri)
        {
            if (!IsAuracastUri(uri))
            {
                throw new UriConverterException(UriError.NotAnAuracastUri, "Uri is not an Auracast Uri");
            }

            try
            {
                // Empty entries are dropped, so doubled or trailing semicolons add no fields;
                // parts[0] is the prefix text and is skipped.
                var parts = uri.Split(';', StringSplitOptions.RemoveEmptyEntries);
                var properties = parts[1..]
                    .Select(part =>
                    {
                        // A field with no colon throws IndexOutOfRangeException, which is then
                        // wrapped. A value that contains a colon is cut at it, so "BN:a:b" keeps
                        // "a".
                        var keyValuePair = part.Split(':');
                        return new KeyValuePair<string, string>(keyValuePair[0], keyValuePair[1]);
                    })
                    .ToList();

                ValidateProperties(properties);

                return CreateAuracastSource(properties, parser);
            }
            catch (Exception ex) when (ex is not UriConverterException)
            {
                throw new UriConverterException(UriError.NotAnAuracastUri, "Conversion of Uri failed", ex);
            }
        }

        private static bool IsAuracastUri(string uri)
            => uri?.StartsWith(Identifiers.AuracastUriQualifier) == true;

        private static void ValidateProperties(List<KeyValuePair<string, string>> properties)
        {
            // AD without AT is rejected while AT alone is allowed, and BN is the only mandatory
            // key.
            if (properties.Exists(p => p.Key == Identifiers.Address) && !properties.Exists(p => p.Key == Identifiers.AddressType))
            {
                throw new UriConverterException(UriError.AddressPresentButAddressTypeMissing, "Address is present but AddressType is missing");
            }

            if (!properties.Exists(p => p.Key == Identifiers.BroadcastName))
            {
                throw new UriConverterException(UriError.MandatoryBroadcastNameMissing, "Mandatory broadcast name is missing");
            }
        }

        private static AuracastSource CreateAuracastSource(List<KeyValuePair<string, string>> properties, IAuracastSourceParser parser)
        {
            var builder = new UriAuracastSourceBuilder(parser);
            byte? selectedSubgroupBitfield = null;

            // Fields are applied in URI order, so a repeated key overwrites the earlier value. SM
            // is the exception: each occurrence adds one more subgroup. Unknown keys are ignored.
            foreach (var property in properties)
            {
                switch (property.Key)
                {
                    case Identifiers.BroadcastName:
                        // BN and BC hold Base64 of UTF-8 text, and invalid Base64 throws
                        // FormatException, which becomes NotAnAuracastUri.
                        var bnBytes = Convert.FromBase64String(property.Value);
                        builder.WithName(Encoding.UTF8.GetString(bnBytes));
                        break;
                    case Identifiers.AddressType:
                        builder.WithAddressType(ConvertToBit(property));
                        break;
                    case Identifiers.Address:
                        builder.WithAddress(ConvertBigToLittleEndianHex(property.Value));
                        break;
                    case Identifiers.BroadcastId:
                        builder.WithBroadcastId(ConvertBigToLittleEndianHex(property.Value));
                        break;
                    case Identifiers.BroadcastCode:
                        var bcBytes = Convert.FromBase64String(property.Value);
                        // The length is checked on the decoded bytes, not on characters.
                        ValidateBroadcastCode(bcBytes);
                        builder.WithBroadcastCode(Encoding.UTF8.GetString(bcBytes));
                        break;
                    case Identifiers.AdvertisingSid:
                        // Convert.ToByte accepts decimal 0 to 255; any other text throws and is
                        // wrapped as NotAnAuracastUri, not DataTypeIssue.
                        builder.WithAdvertiserSid(Convert.ToByte(property.Value));
                        break;
                    case Identifiers.SubgroupMetadata:
                        builder.WithSubgroupMetadata(property.Value);
                        break;
                    case Identifiers.SelectedSubgroup:
                        // The SG value is only stored here, because selection needs every SM
                        // subgroup collected first.
                        selectedSubgroupBitfield = Convert.ToByte(property.Value);
                        break;
                    default:
                        break;
                }
            }

            // This runs even without SG, so a null bitfield falls back to the subgroup with the
            // lowest Index.
            builder.WithSelectedSubgroup(selectedSubgroupBitfield);

            return builder.Build();
        }

        private static void ValidateBroadcastCode(byte[] code)
        {
            int length = code.Length;
            // Valid lengths are 4 to 16 bytes inclusive, so a 3-byte or a 17-byte code fails.
            if (length > 16 || length < 4)
            {
                throw new UriConverterException(UriError.BroadcastCodeLengthIssue, "Broadcast code length must be more than or equal 4 and less than or equal to 16");
            }
        }

        private static byte? ConvertToBit(KeyValuePair<string, string> property)
        {
            // Only the exact strings "0" and "1" pass; "01" or " 1" throws DataTypeIssue naming
            // the key and value.
            return property.Value switch
            {
                "0" => 0,
                "1" => 1,
                _ => throw new UriConverterException(UriError.DataTypeIssue, $"Invalid {property.Key} value: {property.Value}"),
            };
        }

        private static byte[] ConvertBigToLittleEndianHex(string bigEndianHex)
        {
            // The hex text is reversed byte by byte, so "A1B2C3" becomes C3 B2 A1. Odd-length or
            // non-hex text throws.
            var bytes = Convert.FromHexString(bigEndianHex);
            Array.Reverse(bytes);
            return bytes;
        }
    }
}
