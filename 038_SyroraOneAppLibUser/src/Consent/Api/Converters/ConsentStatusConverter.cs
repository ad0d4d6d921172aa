/*
 * Reads consent status strings from JSON into ConsentStatus values through a fixed lookup table.
 * The converter only reads; writing throws.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Api.Converters
{
    internal sealed class ConsentStatusConverter : JsonConverter<ConsentStatus>
    {
        /// <summary>
        /// Keys use the default ordinal comparer, so "granted" does not match, and the service
        /// value "None" maps to Unknown.
        /// </summary>
        private static readonly Dictionary<string, ConsentStatus> _mapping = new Dictionary<string, ConsentStatus>
        {
            {"None", ConsentStatus.Unknown},
            {"Invalid", ConsentStatus.Invalid},
            {"Granted", ConsentStatus.Granted},
            {"Rejected", ConsentStatus.Rejected},
            {"Withdrawn", ConsentStatus.Withdrawn}
        };

        public override ConsentStatus Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var value = reader.GetString();
            if (value != null && _mapping.TryGetValue(value, out var consentStatus))
                return consentStatus;
            // Both a JSON null and an unlisted string fail here, which stops deserialization
            // instead of producing a default status.
            throw new JsonException("Unknown consent status");
        }

        public override void Write(Utf8JsonWriter writer, ConsentStatus value, JsonSerializerOptions options) => throw new NotSupportedException("Read-only property.");
    }
}
