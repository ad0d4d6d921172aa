/*
 * Reads and writes DateTime as a JSON number of milliseconds since the Unix epoch, with
 * microseconds written as three decimal places.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Encoding;

public sealed class WatchJsonDateConverter : JsonConverter<DateTime>
{
	public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		// Only numeric tokens are accepted; strings and null raise JsonException.
		var rFloat = reader.TokenType switch
		{
			JsonTokenType.Number => reader.GetDouble(),
			_ => throw new JsonException($"Unexpected token type when parsing timestamp. Received non numerical value to read in decoder that handles milliseconds since 1970")
		};

		return DateTime.UnixEpoch.AddMilliseconds(rFloat);
	}

	public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
	{
		// Local and Unspecified values are treated as local time and converted to UTC before
		// counting.
		var unixTime = new DateTimeOffset(value).ToUnixTimeMilliseconds();
		var micro = value.Microsecond;
		// For example, 1000 ms and 5 microseconds give 1000.005.
		var theNew = $"{unixTime}.{micro:D3}";

		var newVal = Convert.ToDecimal(theNew, System.Globalization.CultureInfo.InvariantCulture);
		writer.WriteNumberValue(newVal);
	}
}
